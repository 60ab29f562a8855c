/*
 * Stand-in for a vendor smart-card PKCS#11 module (the Windows DLL that SeltaTo.Capi loads).
 * It exports the C_ functions with the ABI that Capi and the SeltaTo types declare
 * (CK_ULONG as 4 bytes, structs packed to 1 byte) and forwards each call to SoftHSM2
 * (libsofthsm2.so, native LP64 ABI), converting structs, CK_ULONG attribute values and
 * handle arrays in both directions. Test/stand-in code only; not part of the product.
 *
 * Target module: $P11ADAPTER_TARGET, else the Debian path of libsofthsm2.so.
 * SoftHSM2 configuration: $SOFTHSM2_CONF, else softhsm2.conf next to this library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* The native (LP64) PKCS#11 types and codes that the adapter uses. */
typedef unsigned long CK_ULONG;
typedef CK_ULONG CK_RV;
typedef struct { unsigned char major, minor; } CK_VERSION;
typedef struct { CK_ULONG type; void *pValue; CK_ULONG ulValueLen; } CK_ATTRIBUTE;
typedef struct { CK_ULONG mechanism; void *pParameter; CK_ULONG ulParameterLen; } CK_MECHANISM;
typedef struct {
    CK_VERSION cryptokiVersion; unsigned char manufacturerID[32]; CK_ULONG flags;
    unsigned char libraryDescription[32]; CK_VERSION libraryVersion;
} CK_INFO;
typedef struct {
    unsigned char slotDescription[64]; unsigned char manufacturerID[32]; CK_ULONG flags;
    CK_VERSION hardwareVersion, firmwareVersion;
} CK_SLOT_INFO;
typedef struct {
    unsigned char label[32], manufacturerID[32], model[16], serialNumber[16];
    CK_ULONG flags, ulMaxSessionCount, ulSessionCount, ulMaxRwSessionCount, ulRwSessionCount,
        ulMaxPinLen, ulMinPinLen, ulTotalPublicMemory, ulFreePublicMemory,
        ulTotalPrivateMemory, ulFreePrivateMemory;
    CK_VERSION hardwareVersion, firmwareVersion; unsigned char utcTime[16];
} CK_TOKEN_INFO;
typedef struct { CK_ULONG slotID, state, flags, ulDeviceError; } CK_SESSION_INFO;
typedef struct { CK_ULONG ulMinKeySize, ulMaxKeySize, flags; } CK_MECHANISM_INFO;
typedef CK_ULONG CK_SLOT_ID, CK_OBJECT_HANDLE, CK_SESSION_HANDLE;

#define CKR_OK 0x00UL
#define CKR_GENERAL_ERROR 0x05UL
#define CKR_ARGUMENTS_BAD 0x07UL
#define CKR_BUFFER_TOO_SMALL 0x150UL
#define CKU_USER 1UL
#define CK_UNAVAILABLE_INFORMATION (~0UL)
#define CKA_CLASS 0x00UL
#define CKA_CERTIFICATE_TYPE 0x80UL
#define CKA_CERTIFICATE_CATEGORY 0x87UL
#define CKA_JAVA_MIDP_SECURITY_DOMAIN 0x88UL
#define CKA_NAME_HASH_ALGORITHM 0x8CUL
#define CKA_KEY_TYPE 0x100UL
#define CKA_MODULUS_BITS 0x121UL
#define CKA_PRIME_BITS 0x133UL
#define CKA_SUB_PRIME_BITS 0x134UL
#define CKA_VALUE_BITS 0x160UL
#define CKA_VALUE_LEN 0x161UL
#define CKA_KEY_GEN_MECHANISM 0x166UL
#define CKA_HW_FEATURE_TYPE 0x300UL
#define CKA_MECHANISM_TYPE 0x500UL

#define EXPORT __attribute__((visibility("default")))
typedef uint32_t U32;

#pragma pack(push, 1)
typedef struct { U32 type; void *pValue; U32 ulValueLen; } W_ATTRIBUTE;
typedef struct { U32 mechanism; void *pParameter; U32 ulParameterLen; } W_MECHANISM;
typedef struct { unsigned char major, minor; } W_VERSION;
typedef struct {
    W_VERSION cryptokiVersion; unsigned char manufacturerID[32]; U32 flags;
    unsigned char libraryDescription[32]; W_VERSION libraryVersion;
} W_INFO;
typedef struct {
    unsigned char slotDescription[64]; unsigned char manufacturerID[32]; U32 flags;
    W_VERSION hardwareVersion, firmwareVersion;
} W_SLOT_INFO;
typedef struct {
    unsigned char label[32], manufacturerID[32], model[16], serialNumber[16];
    U32 flags, ulMaxSessionCount, ulSessionCount, ulMaxRwSessionCount, ulRwSessionCount,
        ulMaxPinLen, ulMinPinLen, ulTotalPublicMemory, ulFreePublicMemory,
        ulTotalPrivateMemory, ulFreePrivateMemory;
    W_VERSION hardwareVersion, firmwareVersion; unsigned char utcTime[16];
} W_TOKEN_INFO;
typedef struct { U32 slotID, state, flags, ulDeviceError; } W_SESSION_INFO;
typedef struct { U32 ulMinKeySize, ulMaxKeySize, flags; } W_MECHANISM_INFO;
#pragma pack(pop)

/* The target's functions, looked up by name (native prototypes). */
typedef unsigned char *BYTES;
typedef CK_ULONG UL;
static struct {
    CK_RV (*C_Initialize)(void *);
    CK_RV (*C_Finalize)(void *);
    CK_RV (*C_GetInfo)(CK_INFO *);
    CK_RV (*C_GetSlotList)(unsigned char, CK_SLOT_ID *, UL *);
    CK_RV (*C_GetSlotInfo)(CK_SLOT_ID, CK_SLOT_INFO *);
    CK_RV (*C_GetTokenInfo)(CK_SLOT_ID, CK_TOKEN_INFO *);
    CK_RV (*C_WaitForSlotEvent)(UL, CK_SLOT_ID *, void *);
    CK_RV (*C_GetMechanismInfo)(CK_SLOT_ID, UL, CK_MECHANISM_INFO *);
    CK_RV (*C_InitToken)(CK_SLOT_ID, BYTES, UL, BYTES);
    CK_RV (*C_InitPIN)(CK_SESSION_HANDLE, BYTES, UL);
    CK_RV (*C_SetPIN)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL);
    CK_RV (*C_OpenSession)(CK_SLOT_ID, UL, void *, void *, CK_SESSION_HANDLE *);
    CK_RV (*C_CloseSession)(CK_SESSION_HANDLE);
    CK_RV (*C_CloseAllSessions)(CK_SLOT_ID);
    CK_RV (*C_GetSessionInfo)(CK_SESSION_HANDLE, CK_SESSION_INFO *);
    CK_RV (*C_Login)(CK_SESSION_HANDLE, UL, BYTES, UL);
    CK_RV (*C_Logout)(CK_SESSION_HANDLE);
    CK_RV (*C_CreateObject)(CK_SESSION_HANDLE, CK_ATTRIBUTE *, UL, CK_OBJECT_HANDLE *);
    CK_RV (*C_DestroyObject)(CK_SESSION_HANDLE, CK_OBJECT_HANDLE);
    CK_RV (*C_GetAttributeValue)(CK_SESSION_HANDLE, CK_OBJECT_HANDLE, CK_ATTRIBUTE *, UL);
    CK_RV (*C_SetAttributeValue)(CK_SESSION_HANDLE, CK_OBJECT_HANDLE, CK_ATTRIBUTE *, UL);
    CK_RV (*C_FindObjectsInit)(CK_SESSION_HANDLE, CK_ATTRIBUTE *, UL);
    CK_RV (*C_FindObjects)(CK_SESSION_HANDLE, CK_OBJECT_HANDLE *, UL, UL *);
    CK_RV (*C_FindObjectsFinal)(CK_SESSION_HANDLE);
    CK_RV (*C_EncryptInit)(CK_SESSION_HANDLE, CK_MECHANISM *, CK_OBJECT_HANDLE);
    CK_RV (*C_Encrypt)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_EncryptUpdate)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_EncryptFinal)(CK_SESSION_HANDLE, BYTES, UL *);
    CK_RV (*C_DecryptInit)(CK_SESSION_HANDLE, CK_MECHANISM *, CK_OBJECT_HANDLE);
    CK_RV (*C_Decrypt)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_DecryptUpdate)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_DecryptFinal)(CK_SESSION_HANDLE, BYTES, UL *);
    CK_RV (*C_DigestInit)(CK_SESSION_HANDLE, CK_MECHANISM *);
    CK_RV (*C_Digest)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_DigestUpdate)(CK_SESSION_HANDLE, BYTES, UL);
    CK_RV (*C_DigestFinal)(CK_SESSION_HANDLE, BYTES, UL *);
    CK_RV (*C_SignInit)(CK_SESSION_HANDLE, CK_MECHANISM *, CK_OBJECT_HANDLE);
    CK_RV (*C_Sign)(CK_SESSION_HANDLE, BYTES, UL, BYTES, UL *);
    CK_RV (*C_GenerateKey)(CK_SESSION_HANDLE, CK_MECHANISM *, CK_ATTRIBUTE *, UL, CK_OBJECT_HANDLE *);
    CK_RV (*C_GenerateKeyPair)(CK_SESSION_HANDLE, CK_MECHANISM *, CK_ATTRIBUTE *, UL,
        CK_ATTRIBUTE *, UL, CK_OBJECT_HANDLE *, CK_OBJECT_HANDLE *);
} N, *F;

static const char *const NAMES[] = {
    "C_Initialize", "C_Finalize", "C_GetInfo", "C_GetSlotList", "C_GetSlotInfo",
    "C_GetTokenInfo", "C_WaitForSlotEvent", "C_GetMechanismInfo", "C_InitToken", "C_InitPIN",
    "C_SetPIN", "C_OpenSession", "C_CloseSession", "C_CloseAllSessions", "C_GetSessionInfo",
    "C_Login", "C_Logout", "C_CreateObject", "C_DestroyObject", "C_GetAttributeValue",
    "C_SetAttributeValue", "C_FindObjectsInit", "C_FindObjects", "C_FindObjectsFinal",
    "C_EncryptInit", "C_Encrypt", "C_EncryptUpdate", "C_EncryptFinal", "C_DecryptInit",
    "C_Decrypt", "C_DecryptUpdate", "C_DecryptFinal", "C_DigestInit", "C_Digest",
    "C_DigestUpdate", "C_DigestFinal", "C_SignInit", "C_Sign", "C_GenerateKey",
    "C_GenerateKeyPair"
};

static void adapter_marker(void) { }

/* Loads the target once; points SoftHSM2 at the configuration next to this library. */
static CK_RV load(void)
{
    const char *target;
    void *h;
    size_t i;
    if (F != NULL)
        return CKR_OK;
    if (getenv("SOFTHSM2_CONF") == NULL) {
        Dl_info info;
        if (dladdr((void *)adapter_marker, &info) && info.dli_fname != NULL) {
            char path[4096];
            char *slash;
            strncpy(path, info.dli_fname, sizeof path - 32);
            path[sizeof path - 32] = 0;
            slash = strrchr(path, '/');
            if (slash != NULL) {
                strcpy(slash + 1, "softhsm2.conf");
                if (access(path, R_OK) == 0)
                    setenv("SOFTHSM2_CONF", path, 1);
            }
        }
    }
    target = getenv("P11ADAPTER_TARGET");
    if (target == NULL)
        target = "/usr/lib/softhsm/libsofthsm2.so";
    h = dlopen(target, RTLD_NOW | RTLD_LOCAL);
    if (h == NULL)
        return CKR_GENERAL_ERROR;
    /* The struct holds one function pointer per name, in the order of NAMES. */
    for (i = 0; i < sizeof NAMES / sizeof NAMES[0]; i++) {
        void *fp = dlsym(h, NAMES[i]);
        if (fp == NULL)
            return CKR_GENERAL_ERROR;
        ((void **)&N)[i] = fp;
    }
    F = &N;
    return CKR_OK;
}

#define LOAD() do { CK_RV r_ = load(); if (r_ != CKR_OK) return (U32)r_; } while (0)

/* Attribute types whose value is a CK_ULONG (4 bytes on Capi's side, 8 natively). */
static int is_ulong_attribute(U32 type)
{
    switch (type) {
    case CKA_CLASS: case CKA_CERTIFICATE_TYPE: case CKA_CERTIFICATE_CATEGORY:
    case CKA_JAVA_MIDP_SECURITY_DOMAIN: case CKA_NAME_HASH_ALGORITHM: case CKA_KEY_TYPE:
    case CKA_MODULUS_BITS: case CKA_PRIME_BITS: case CKA_SUB_PRIME_BITS: case CKA_VALUE_BITS:
    case CKA_VALUE_LEN: case CKA_KEY_GEN_MECHANISM: case CKA_HW_FEATURE_TYPE:
    case CKA_MECHANISM_TYPE:
        return 1;
    default:
        return 0;
    }
}

static U32 narrow_len(CK_ULONG len)
{
    return len == CK_UNAVAILABLE_INFORMATION ? 0xFFFFFFFFu : (U32)len;
}

/* Input template: a native copy, CK_ULONG values widened. Free with free_template. */
static CK_ATTRIBUTE *widen_template(const W_ATTRIBUTE *w, U32 count, CK_ULONG *values)
{
    CK_ATTRIBUTE *t;
    U32 i;
    if (w == NULL || count == 0)
        return NULL;
    t = calloc(count, sizeof *t);
    for (i = 0; i < count; i++) {
        t[i].type = w[i].type;
        t[i].pValue = w[i].pValue;
        t[i].ulValueLen = w[i].ulValueLen;
        if (is_ulong_attribute(w[i].type) && w[i].pValue != NULL && w[i].ulValueLen == 4) {
            values[i] = *(U32 *)w[i].pValue;
            t[i].pValue = &values[i];
            t[i].ulValueLen = sizeof(CK_ULONG);
        }
    }
    return t;
}

#define WIDEN(w, n) \
    CK_ULONG *w##_v = calloc((n) ? (n) : 1, sizeof(CK_ULONG)); \
    CK_ATTRIBUTE *w##_t = widen_template(w, n, w##_v)
#define FREE_WIDE(w) do { free(w##_t); free(w##_v); } while (0)

static void mechanism(const W_MECHANISM *w, CK_MECHANISM *m)
{
    m->mechanism = w->mechanism;
    m->pParameter = w->pParameter;
    m->ulParameterLen = w->ulParameterLen;
}

/* A call with a data buffer and a U32 length that comes back (sign, digest, encrypt, ...). */
#define OUTLEN_CALL(expr, pulLen) \
    do { CK_ULONG n_ = *(pulLen); CK_RV rv_ = (expr); *(pulLen) = (U32)n_; return (U32)rv_; } while (0)

EXPORT U32 C_Initialize(void *pInitArgs)
{
    LOAD();
    return (U32)F->C_Initialize(pInitArgs);
}

EXPORT U32 C_Finalize(void *pReserved)
{
    LOAD();
    return (U32)F->C_Finalize(pReserved);
}

EXPORT U32 C_GetInfo(W_INFO *w)
{
    CK_INFO i;
    CK_RV rv;
    LOAD();
    if (w == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_GetInfo(&i);
    if (rv == CKR_OK) {
        w->cryptokiVersion.major = i.cryptokiVersion.major;
        w->cryptokiVersion.minor = i.cryptokiVersion.minor;
        memcpy(w->manufacturerID, i.manufacturerID, 32);
        w->flags = (U32)i.flags;
        memcpy(w->libraryDescription, i.libraryDescription, 32);
        w->libraryVersion.major = i.libraryVersion.major;
        w->libraryVersion.minor = i.libraryVersion.minor;
    }
    return (U32)rv;
}

EXPORT U32 C_GetSlotList(unsigned char tokenPresent, U32 *pSlotList, U32 *pulCount)
{
    CK_ULONG n, i;
    CK_SLOT_ID *list = NULL;
    CK_RV rv;
    LOAD();
    if (pulCount == NULL)
        return CKR_ARGUMENTS_BAD;
    n = *pulCount;
    if (pSlotList != NULL)
        list = calloc(n ? n : 1, sizeof *list);
    rv = F->C_GetSlotList(tokenPresent, list, &n);
    if (rv == CKR_OK && list != NULL)
        for (i = 0; i < n; i++)
            pSlotList[i] = (U32)list[i];
    *pulCount = (U32)n;
    free(list);
    return (U32)rv;
}

EXPORT U32 C_GetSlotInfo(U32 slotID, W_SLOT_INFO *w)
{
    CK_SLOT_INFO i;
    CK_RV rv;
    LOAD();
    if (w == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_GetSlotInfo(slotID, &i);
    if (rv == CKR_OK) {
        memcpy(w->slotDescription, i.slotDescription, 64);
        memcpy(w->manufacturerID, i.manufacturerID, 32);
        w->flags = (U32)i.flags;
        w->hardwareVersion.major = i.hardwareVersion.major;
        w->hardwareVersion.minor = i.hardwareVersion.minor;
        w->firmwareVersion.major = i.firmwareVersion.major;
        w->firmwareVersion.minor = i.firmwareVersion.minor;
    }
    return (U32)rv;
}

EXPORT U32 C_GetTokenInfo(U32 slotID, W_TOKEN_INFO *w)
{
    CK_TOKEN_INFO i;
    CK_RV rv;
    LOAD();
    if (w == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_GetTokenInfo(slotID, &i);
    if (rv == CKR_OK) {
        memcpy(w->label, i.label, 32);
        memcpy(w->manufacturerID, i.manufacturerID, 32);
        memcpy(w->model, i.model, 16);
        memcpy(w->serialNumber, i.serialNumber, 16);
        w->flags = (U32)i.flags;
        w->ulMaxSessionCount = (U32)i.ulMaxSessionCount;
        w->ulSessionCount = (U32)i.ulSessionCount;
        w->ulMaxRwSessionCount = (U32)i.ulMaxRwSessionCount;
        w->ulRwSessionCount = (U32)i.ulRwSessionCount;
        w->ulMaxPinLen = (U32)i.ulMaxPinLen;
        w->ulMinPinLen = (U32)i.ulMinPinLen;
        w->ulTotalPublicMemory = (U32)i.ulTotalPublicMemory;
        w->ulFreePublicMemory = (U32)i.ulFreePublicMemory;
        w->ulTotalPrivateMemory = (U32)i.ulTotalPrivateMemory;
        w->ulFreePrivateMemory = (U32)i.ulFreePrivateMemory;
        w->hardwareVersion.major = i.hardwareVersion.major;
        w->hardwareVersion.minor = i.hardwareVersion.minor;
        w->firmwareVersion.major = i.firmwareVersion.major;
        w->firmwareVersion.minor = i.firmwareVersion.minor;
        memcpy(w->utcTime, i.utcTime, 16);
    }
    return (U32)rv;
}

EXPORT U32 C_WaitForSlotEvent(U32 flags, U32 *pSlot, void *pReserved)
{
    CK_SLOT_ID slot = 0;
    CK_RV rv;
    LOAD();
    rv = F->C_WaitForSlotEvent(flags, &slot, NULL);
    if (pSlot != NULL)
        *pSlot = (U32)slot;
    return (U32)rv;
}

EXPORT U32 C_GetMechanismInfo(U32 slotID, U32 type, W_MECHANISM_INFO *w)
{
    CK_MECHANISM_INFO i;
    CK_RV rv;
    LOAD();
    if (w == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_GetMechanismInfo(slotID, type, &i);
    if (rv == CKR_OK) {
        w->ulMinKeySize = (U32)i.ulMinKeySize;
        w->ulMaxKeySize = (U32)i.ulMaxKeySize;
        w->flags = (U32)i.flags;
    }
    return (U32)rv;
}

EXPORT U32 C_InitToken(U32 slotID, unsigned char *pPin, U32 ulPinLen, unsigned char *pLabel)
{
    LOAD();
    return (U32)F->C_InitToken(slotID, pPin, ulPinLen, pLabel);
}

EXPORT U32 C_InitPIN(U32 hSession, unsigned char *pPin, U32 ulPinLen)
{
    LOAD();
    return (U32)F->C_InitPIN(hSession, pPin, ulPinLen);
}

EXPORT U32 C_SetPIN(U32 hSession, unsigned char *pOld, U32 ulOldLen, unsigned char *pNew, U32 ulNewLen)
{
    LOAD();
    return (U32)F->C_SetPIN(hSession, pOld, ulOldLen, pNew, ulNewLen);
}

/* The application pointer and the 32-bit notify value are not forwarded (no callbacks). */
EXPORT U32 C_OpenSession(U32 slotID, U32 flags, void *pApplication, U32 notify, U32 *phSession)
{
    CK_SESSION_HANDLE h = 0;
    CK_RV rv;
    LOAD();
    if (phSession == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_OpenSession(slotID, flags, NULL, NULL, &h);
    *phSession = (U32)h;
    return (U32)rv;
}

EXPORT U32 C_CloseSession(U32 hSession)
{
    LOAD();
    return (U32)F->C_CloseSession(hSession);
}

EXPORT U32 C_CloseAllSessions(U32 slotID)
{
    LOAD();
    return (U32)F->C_CloseAllSessions(slotID);
}

EXPORT U32 C_GetSessionInfo(U32 hSession, W_SESSION_INFO *w)
{
    CK_SESSION_INFO i;
    CK_RV rv;
    LOAD();
    if (w == NULL)
        return CKR_ARGUMENTS_BAD;
    rv = F->C_GetSessionInfo(hSession, &i);
    if (rv == CKR_OK) {
        w->slotID = (U32)i.slotID;
        w->state = (U32)i.state;
        w->flags = (U32)i.flags;
        w->ulDeviceError = (U32)i.ulDeviceError;
    }
    return (U32)rv;
}

/* Vendor user types (CRYPTO_USER 0x80000001) are the normal user here. */
EXPORT U32 C_Login(U32 hSession, U32 userType, unsigned char *pPin, U32 ulPinLen)
{
    LOAD();
    if (userType == 0x80000001u)
        userType = CKU_USER;
    return (U32)F->C_Login(hSession, userType, pPin, ulPinLen);
}

EXPORT U32 C_Logout(U32 hSession)
{
    LOAD();
    return (U32)F->C_Logout(hSession);
}

EXPORT U32 C_CreateObject(U32 hSession, W_ATTRIBUTE *pTemplate, U32 ulCount, U32 *phObject)
{
    CK_OBJECT_HANDLE h = 0;
    CK_RV rv;
    LOAD();
    WIDEN(pTemplate, ulCount);
    rv = F->C_CreateObject(hSession, pTemplate_t, ulCount, &h);
    FREE_WIDE(pTemplate);
    if (phObject != NULL)
        *phObject = (U32)h;
    return (U32)rv;
}

EXPORT U32 C_DestroyObject(U32 hSession, U32 hObject)
{
    LOAD();
    return (U32)F->C_DestroyObject(hSession, hObject);
}

/* Reads each attribute; CK_ULONG values are narrowed to 4 bytes, lengths reported as 4. */
EXPORT U32 C_GetAttributeValue(U32 hSession, U32 hObject, W_ATTRIBUTE *pTemplate, U32 ulCount)
{
    CK_RV result = CKR_OK;
    U32 i;
    LOAD();
    for (i = 0; i < ulCount; i++) {
        W_ATTRIBUTE *w = &pTemplate[i];
        CK_ULONG value = 0;
        CK_ATTRIBUTE a;
        CK_RV rv;
        a.type = w->type;
        if (is_ulong_attribute(w->type)) {
            a.pValue = w->pValue != NULL ? &value : NULL;
            a.ulValueLen = sizeof value;
            if (w->pValue != NULL && w->ulValueLen < 4) {
                w->ulValueLen = 0xFFFFFFFFu;
                result = CKR_BUFFER_TOO_SMALL;
                continue;
            }
            rv = F->C_GetAttributeValue(hSession, hObject, &a, 1);
            if (a.ulValueLen == CK_UNAVAILABLE_INFORMATION) {
                w->ulValueLen = 0xFFFFFFFFu;
            } else {
                if (rv == CKR_OK && w->pValue != NULL)
                    *(U32 *)w->pValue = (U32)value;
                w->ulValueLen = 4;
            }
        } else {
            a.pValue = w->pValue;
            a.ulValueLen = w->ulValueLen;
            rv = F->C_GetAttributeValue(hSession, hObject, &a, 1);
            w->ulValueLen = narrow_len(a.ulValueLen);
        }
        if (rv != CKR_OK && (result == CKR_OK || rv != CKR_BUFFER_TOO_SMALL))
            result = rv;
    }
    return (U32)result;
}

EXPORT U32 C_SetAttributeValue(U32 hSession, U32 hObject, W_ATTRIBUTE *pTemplate, U32 ulCount)
{
    CK_RV rv;
    LOAD();
    WIDEN(pTemplate, ulCount);
    rv = F->C_SetAttributeValue(hSession, hObject, pTemplate_t, ulCount);
    FREE_WIDE(pTemplate);
    return (U32)rv;
}

EXPORT U32 C_FindObjectsInit(U32 hSession, W_ATTRIBUTE *pTemplate, U32 ulCount)
{
    CK_RV rv;
    LOAD();
    WIDEN(pTemplate, ulCount);
    rv = F->C_FindObjectsInit(hSession, pTemplate_t, ulCount);
    FREE_WIDE(pTemplate);
    return (U32)rv;
}

EXPORT U32 C_FindObjects(U32 hSession, U32 *phObject, U32 ulMaxObjectCount, U32 *pulObjectCount)
{
    CK_OBJECT_HANDLE *h;
    CK_ULONG n = 0, i;
    CK_RV rv;
    LOAD();
    if (pulObjectCount == NULL)
        return CKR_ARGUMENTS_BAD;
    h = calloc(ulMaxObjectCount ? ulMaxObjectCount : 1, sizeof *h);
    rv = F->C_FindObjects(hSession, h, ulMaxObjectCount, &n);
    if (rv == CKR_OK && phObject != NULL)
        for (i = 0; i < n; i++)
            phObject[i] = (U32)h[i];
    *pulObjectCount = (U32)n;
    free(h);
    return (U32)rv;
}

EXPORT U32 C_FindObjectsFinal(U32 hSession)
{
    LOAD();
    return (U32)F->C_FindObjectsFinal(hSession);
}

EXPORT U32 C_EncryptInit(U32 hSession, W_MECHANISM *pMechanism, U32 hKey)
{
    CK_MECHANISM m;
    LOAD();
    mechanism(pMechanism, &m);
    return (U32)F->C_EncryptInit(hSession, &m, hKey);
}

EXPORT U32 C_Encrypt(U32 hSession, unsigned char *pData, U32 ulDataLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_Encrypt(hSession, pData, ulDataLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_EncryptUpdate(U32 hSession, unsigned char *pPart, U32 ulPartLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_EncryptUpdate(hSession, pPart, ulPartLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_EncryptFinal(U32 hSession, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_EncryptFinal(hSession, pOut, &n_), pulOutLen);
}

EXPORT U32 C_DecryptInit(U32 hSession, W_MECHANISM *pMechanism, U32 hKey)
{
    CK_MECHANISM m;
    LOAD();
    mechanism(pMechanism, &m);
    return (U32)F->C_DecryptInit(hSession, &m, hKey);
}

EXPORT U32 C_Decrypt(U32 hSession, unsigned char *pIn, U32 ulInLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_Decrypt(hSession, pIn, ulInLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_DecryptUpdate(U32 hSession, unsigned char *pIn, U32 ulInLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_DecryptUpdate(hSession, pIn, ulInLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_DecryptFinal(U32 hSession, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_DecryptFinal(hSession, pOut, &n_), pulOutLen);
}

EXPORT U32 C_DigestInit(U32 hSession, W_MECHANISM *pMechanism)
{
    CK_MECHANISM m;
    LOAD();
    mechanism(pMechanism, &m);
    return (U32)F->C_DigestInit(hSession, &m);
}

EXPORT U32 C_Digest(U32 hSession, unsigned char *pData, U32 ulDataLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_Digest(hSession, pData, ulDataLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_DigestUpdate(U32 hSession, unsigned char *pPart, U32 ulPartLen)
{
    LOAD();
    return (U32)F->C_DigestUpdate(hSession, pPart, ulPartLen);
}

EXPORT U32 C_DigestFinal(U32 hSession, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_DigestFinal(hSession, pOut, &n_), pulOutLen);
}

EXPORT U32 C_SignInit(U32 hSession, W_MECHANISM *pMechanism, U32 hKey)
{
    CK_MECHANISM m;
    LOAD();
    mechanism(pMechanism, &m);
    return (U32)F->C_SignInit(hSession, &m, hKey);
}

EXPORT U32 C_Sign(U32 hSession, unsigned char *pData, U32 ulDataLen, unsigned char *pOut, U32 *pulOutLen)
{
    LOAD();
    OUTLEN_CALL(F->C_Sign(hSession, pData, ulDataLen, pOut, &n_), pulOutLen);
}

EXPORT U32 C_GenerateKey(U32 hSession, W_MECHANISM *pMechanism, W_ATTRIBUTE *pTemplate, U32 ulCount, U32 *phKey)
{
    CK_MECHANISM m;
    CK_OBJECT_HANDLE h = 0;
    CK_RV rv;
    LOAD();
    mechanism(pMechanism, &m);
    WIDEN(pTemplate, ulCount);
    rv = F->C_GenerateKey(hSession, &m, pTemplate_t, ulCount, &h);
    FREE_WIDE(pTemplate);
    if (phKey != NULL)
        *phKey = (U32)h;
    return (U32)rv;
}

EXPORT U32 C_GenerateKeyPair(U32 hSession, W_MECHANISM *pMechanism,
    W_ATTRIBUTE *pPub, U32 ulPubCount, W_ATTRIBUTE *pPriv, U32 ulPrivCount,
    U32 *phPublicKey, U32 *phPrivateKey)
{
    CK_MECHANISM m;
    CK_OBJECT_HANDLE hPub = 0, hPriv = 0;
    CK_RV rv;
    LOAD();
    mechanism(pMechanism, &m);
    WIDEN(pPub, ulPubCount);
    WIDEN(pPriv, ulPrivCount);
    rv = F->C_GenerateKeyPair(hSession, &m, pPub_t, ulPubCount, pPriv_t, ulPrivCount, &hPub, &hPriv);
    FREE_WIDE(pPub);
    FREE_WIDE(pPriv);
    if (phPublicKey != NULL)
        *phPublicKey = (U32)hPub;
    if (phPrivateKey != NULL)
        *phPrivateKey = (U32)hPriv;
    return (U32)rv;
}
