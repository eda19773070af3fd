/*
 * Stand-in for the bank's native library "YKB POSNET 3DSECURE Communication DLL", which can't be
 * had here. Built by PosnetBank.csproj into "libYKB POSNET 3DSECURE Communication DLL.so", the
 * name under which Mono finds the module's DllImport. It does the work with the merchant's key:
 *
 *   encoding  ENC(key, s): each byte of s XOR the key's byte at the same place (the key repeated),
 *             written as two uppercase hex digits.
 *   keyed hash MAC(key, s): 64-bit FNV-1a over key, s and key again, as 16 uppercase hex digits.
 *   request data   ENC(key, "posnetid;mid;tid;trantype;amount;currency;instalments;xid;name")
 *   card data      ENC(key, "ccno;expdate;cvc")
 *   request sign   MAC(key, "posnetid;mid;tid;data;data2")
 *   merchant packet ENC(key, "mid;tid;amount;currency;instalments;xid;point;pointAmount;
 *                   txStatus;mdStatus;mdMessage"), signed MAC(key, "merchantPacket;bankPacket")
 *
 * stubs/PosnetBank/Program.cs plays the bank with the same scheme. Every string is a VB ByRef
 * buffer: an output's length is its length on entry, and nothing is written past it. A call
 * returns 0, or an error code with its message in the output (the last one for a check).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FIELDS 11

static const char *str(const char *s) { return s ? s : ""; }

/* Copies s into out, cut at out's length. */
static void put(char *out, const char *s)
{
    size_t cap, n = strlen(s);
    if (!out)
        return;
    cap = strlen(out);
    if (n > cap)
        n = cap;
    memcpy(out, s, n);
    out[n] = 0;
}

static short fail(char *out, short code, const char *message)
{
    put(out, message);
    return code;
}

static char *join(const char **parts, int count)
{
    size_t size = 1;
    int i;
    char *s;
    for (i = 0; i < count; i++)
        size += strlen(str(parts[i])) + 1;
    s = calloc(size, 1);
    for (i = 0; i < count; i++) {
        if (i)
            strcat(s, ";");
        strcat(s, str(parts[i]));
    }
    return s;
}

static int empty(const char **parts, int count)
{
    int i;
    for (i = 0; i < count; i++)
        if (!*str(parts[i]))
            return 1;
    return 0;
}

static char *enc(const char *key, const char *s)
{
    size_t klen = strlen(key), n = strlen(s), i;
    char *out = malloc(2 * n + 1);
    for (i = 0; i < n; i++)
        sprintf(out + 2 * i, "%02X", (unsigned char)(s[i] ^ key[i % klen]));
    out[2 * n] = 0;
    return out;
}

/* NULL when hex is not an even run of hex digits or decodes to a NUL. */
static char *dec(const char *key, const char *hex)
{
    size_t klen = strlen(key), n = strlen(hex) / 2, i;
    unsigned int b;
    char *out;
    if (strlen(hex) % 2 || strspn(hex, "0123456789ABCDEFabcdef") != strlen(hex))
        return NULL;
    out = malloc(n + 1);
    for (i = 0; i < n; i++) {
        sscanf(hex + 2 * i, "%2x", &b);
        out[i] = (char)(b ^ (unsigned char)key[i % klen]);
        if (!out[i]) {
            free(out);
            return NULL;
        }
    }
    out[n] = 0;
    return out;
}

static void mac(const char *key, const char *s, char out[17])
{
    uint64_t h = 14695981039346656037ULL;
    const char *parts[3] = { key, s, key };
    const unsigned char *p;
    int i;
    for (i = 0; i < 3; i++)
        for (p = (const unsigned char *)parts[i]; *p; p++)
            h = (h ^ *p) * 1099511628211ULL;
    sprintf(out, "%016llX", (unsigned long long)h);
}

/* Encodes the fields into out, or fails when a field is empty or out is too short. */
static short encode(const char *key, const char **fields, int count, char *out)
{
    char *plain, *data;
    short code = 0;
    if (!*str(key) || empty(fields, count))
        return fail(out, 1, "key and every field are required");
    plain = join(fields, count);
    data = enc(key, plain);
    if (strlen(data) > strlen(str(out)))
        code = fail(out, 2, "output buffer too small");
    else
        put(out, data);
    free(plain);
    free(data);
    return code;
}

short YKB_3DS_CreateTranRequestData(char *posnetid, char *mid, char *tid, char *cardholdername,
    char *trantype, char *amount, char *currencycode, char *instnumber, char *xid, char *key,
    char *requestdata)
{
    const char *fields[] = { posnetid, mid, tid, trantype, amount, currencycode, instnumber, xid,
        cardholdername };
    return encode(key, fields, 9, requestdata);
}

short YKB_3DS_CreateTranRequestData2(char *ccno, char *expdate, char *cvv, char *key,
    char *requestdata)
{
    const char *fields[] = { ccno, expdate, cvv };
    return encode(key, fields, 3, requestdata);
}

short YKB_3DS_GenerateSign(char *posnetid, char *mid, char *tid, char *requestdata,
    char *requestdata2, char *key, char *sign)
{
    const char *fields[] = { posnetid, mid, tid, requestdata, requestdata2 };
    char *plain, hash[17];
    if (!*str(key) || empty(fields, 4))
        return fail(sign, 1, "key, posnet id, mid, tid and request data are required");
    if (strlen(str(sign)) < 16)
        return fail(sign, 2, "output buffer too small");
    plain = join(fields, 5);
    mac(key, plain, hash);
    free(plain);
    put(sign, hash);
    return 0;
}

short YKB_3DS_CheckAndResolveMerchantData(char *mid, char *tid, char *username, char *password,
    char *key, char *encmerchpacket, char *encbankpacket, char *sign, char *amount,
    char *currencycode, char *instnumber, char *xid, char *point, char *pointtl,
    char *tds_txstatus, char *tds_mdstatus, char *tds_mderrormessage, char *errormessage)
{
    const char *packets[] = { encmerchpacket, encbankpacket };
    char *outputs[] = { amount, currencycode, instnumber, xid, point, pointtl, tds_txstatus,
        tds_mdstatus, tds_mderrormessage };
    char *plain, *field[FIELDS], hash[17];
    int i;
    (void)username;
    (void)password;
    if (!*str(key) || empty(packets, 2) || !*str(sign))
        return fail(errormessage, 1, "key, merchant packet, bank packet and sign are required");
    plain = join(packets, 2);
    mac(key, plain, hash);
    free(plain);
    if (strcmp(hash, sign))
        return fail(errormessage, 4, "sign does not match");
    plain = dec(key, encmerchpacket);
    if (!plain)
        return fail(errormessage, 3, "merchant packet is not valid");
    field[0] = plain;
    for (i = 1; i < FIELDS && field[i - 1]; i++) {
        field[i] = strchr(field[i - 1], ';');
        if (field[i])
            *field[i]++ = 0;
    }
    if (i < FIELDS || !field[FIELDS - 1]) {
        free(plain);
        return fail(errormessage, 3, "merchant packet is not valid");
    }
    if (strcmp(field[0], str(mid)) || strcmp(field[1], str(tid))) {
        free(plain);
        return fail(errormessage, 5, "merchant packet is for another mid or tid");
    }
    for (i = 0; i < 9; i++)
        put(outputs[i], field[i + 2]);
    put(errormessage, "");
    free(plain);
    return 0;
}
