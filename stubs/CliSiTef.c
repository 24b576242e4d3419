/*
 * Stand-in for CliSiTef32I, Software Express's client library for the SiTef server.
 * It reaches no server: it checks the configuration and the shape of the tag string,
 * and appends each accepted string as one line to the file named by CLISITEF_LOG
 * (standard error when it is unset).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int configurado = 0;

static int vacio(const char *s)
{
    return s == NULL || *s == '\0';
}

int ConfiguraIntSiTefInterativoEx(const char *ipSiTef, const char *codigoTienda, const char *terminal,
                                  const char *reservado, const char *parametrosAdicionales)
{
    configurado = 0;
    if (vacio(ipSiTef)) return 1;
    if (vacio(codigoTienda)) return 2;
    if (vacio(terminal)) return 3;
    configurado = 1;
    return 0;
}

/* Each field: a 3-character tag, a 5-digit length, then that many UTF-8 characters.
   The last field must be ANF. Answers 1 when the string has that shape. */
static int tagsValidos(const char *p)
{
    while (*p)
    {
        int i, largo = 0, esANF = strncmp(p, "ANF", 3) == 0;
        for (i = 0; i < 3; i++)
            if (p[i] == '\0') return 0;
        p += 3;
        for (i = 0; i < 5; i++, p++)
        {
            if (*p < '0' || *p > '9') return 0;
            largo = largo * 10 + (*p - '0');
        }
        for (i = 0; i < largo; i++)
        {
            if (*p == '\0') return 0;
            p++;
            while ((*p & 0xC0) == 0x80) p++;
        }
        if (esANF) return *p == '\0';
    }
    return 0;
}

int EnviaInformacoesSiTef(const char *datos, const char *parametrosAdicionales)
{
    if (!configurado) return -1;
    if (datos == NULL || !tagsValidos(datos)) return -41;

    const char *ruta = getenv("CLISITEF_LOG");
    FILE *salida = vacio(ruta) ? stderr : fopen(ruta, "a");
    if (salida == NULL) return -1;
    fprintf(salida, "%s\n", datos);
    if (salida != stderr) fclose(salida);
    else fflush(stderr);
    return 0;
}
