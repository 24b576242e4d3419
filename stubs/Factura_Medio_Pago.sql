-- Stand-in for the host's table that DTODataToSendMP.GetBIN reads.
CREATE TABLE Factura_Medio_Pago (
    Descripcion TEXT,
    Tarjeta_Credito_Numero TEXT,
    Tarjeta_Credito_BIN TEXT
);
