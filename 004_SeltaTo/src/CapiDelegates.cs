using System;
using System.Runtime.InteropServices;
using SeltaTo.DataTypes;
using SeltaTo.Flags;

namespace SeltaTo {
    // Capi'nin GetProcAddress ile aldığı kapı işlevi adreslerinin çevrildiği temsilciler.
    // Cryptoki cdecl çağrı düzenini kullanır; CK_ULONG değerleri 4 byte (uint), CK_BBOOL 1 byte'tır.

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Initialize(IntPtr pInitArgs);

    /// <summary>
    /// Cryptoki requires pReserved to be a null pointer, so pass IntPtr.Zero.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Finalize(IntPtr pReserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetInfo(ref CkInfo pInfo);

    /// <summary>
    /// U1 matches the one-byte CK_BBOOL, whereas default bool marshalling uses four bytes. Called
    /// with a null pSlotList, this only sets pulCount, so a second call can pass an array of that
    /// size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetSlotList([MarshalAs(UnmanagedType.U1)] bool tokenPresent, [In, Out] uint[] pSlotList, ref uint pulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetSlotInfo(uint slotID, ref SlotInfo pInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetTokenInfo(uint slotID, ref TokenInfo pInfo);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_WaitForSlotEvent(uint flags, ref uint pSlot, ref uint pReserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetMechanismInfo(uint slotID, CKM type, ref MechanismInfo pInfo);

    /// <summary>
    /// The label is 32 bytes, blank-padded and not null-terminated.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_InitToken(uint slotID, byte[] pPin, uint ulPinLen, byte[] pLabel);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_InitPIN(uint hSession, byte[] pPin, uint ulPinLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_SetPIN(uint hSession, byte[] pOldPin, uint ulOldLen, byte[] pNewPin, uint ulNewLen);

    /// <summary>
    /// phSession receives the handle that every session call below takes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_OpenSession(uint slotID, uint flags, ref uint pApplication, uint notify, ref uint phSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_CloseSession(uint hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_CloseAllSessions(uint slotID);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetSessionInfo(uint hSession, ref SessionInfo pInfo);

    /// <summary>
    /// The PIN is passed as a raw pointer so the caller owns the unmanaged buffer. ulPinLen is its
    /// byte length, and no terminator is needed.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Login(uint hSession, CKU userType, IntPtr pPin, uint ulPinLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Logout(uint hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_CreateObject(uint hSession, [In, Out] CkAttribute[] pTemplate, uint ulCount, ref uint phObject);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DestroyObject(uint hSession, uint hObject);

    /// <summary>
    /// This takes a single CkAttribute by reference, unlike the template calls that take arrays.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GetAttributeValue(uint hSession, uint hObject, ref CkAttribute pTemplate, uint ulCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_SetAttributeValue(uint hSession, uint hObject, ref CkAttribute pTemplate, uint ulCount);

    /// <summary>
    /// Init, FindObjects and Final must run in that order on one session. Only one search can be
    /// active per session.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_FindObjectsInit(uint hSession, [In, Out] CkAttribute[] pTemplate, uint ulCount);

    /// <summary>
    /// pulObjectCount receives the number of handles written, which is never more than
    /// ulMaxObjectCount. A value of zero means the search is exhausted.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_FindObjects(uint hSession, [In, Out] uint[] phObject, uint ulMaxObjectCount, ref uint pulObjectCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_FindObjectsFinal(uint hSession);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_EncryptInit(uint hSession, ref Mechanism pMechanism, uint hKey);

    /// <summary>
    /// On input, each length parameter gives the buffer size; on return, it holds the bytes
    /// written. With a null buffer, only the length is returned.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Encrypt(uint hSession, byte[] pData, uint ulDataLen, [In, Out] byte[] pEncryptedData, ref uint pulEncryptedDataLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_EncryptUpdate(uint hSession, byte[] pPart, uint ulPartLen, [In, Out] byte[] pEncryptedPart, ref uint pulEncryptedPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_EncryptFinal(uint hSession, [In, Out] byte[] pLastEncryptedPart, ref uint pulLastEncryptedPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DecryptInit(uint hSession, ref Mechanism pMechanism, uint hKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Decrypt(uint hSession, byte[] pEncryptedData, uint ulEncryptedDataLen, [In, Out] byte[] pData, ref uint pulDataLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DecryptUpdate(uint hSession, byte[] pEncryptedPart, uint ulEncryptedPartLen, [In, Out] byte[] pPart, ref uint pulPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DecryptFinal(uint hSession, [In, Out] byte[] pLastPart, ref uint pulLastPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DigestInit(uint hSession, ref Mechanism pMechanism);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Digest(uint hSession, byte[] pData, uint ulDataLen, [In, Out] byte[] pDigest, ref uint pulDigestLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DigestUpdate(uint hSession, byte[] pPart, uint ulPartLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_DigestFinal(uint hSession, [In, Out] byte[] pDigest, ref uint pulDigestLen);

    /// <summary>
    /// C_Sign ends the operation, so each new signature needs its own SignInit.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_SignInit(uint hSession, ref Mechanism pMechanism, uint hKey);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_Sign(uint hSession, byte[] pData, uint ulDataLen, [In, Out] byte[] pSignature, ref uint pulSignatureLen);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GenerateKey(uint hSession, ref Mechanism pMechanism, [In, Out] CkAttribute[] pTemplate, uint ulCount, ref uint phKey);

    /// <summary>
    /// The two handles are written only when the call returns CKR_OK.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate CKR C_GenerateKeyPair(uint hSession, ref Mechanism pMechanism, [In, Out] CkAttribute[] pPublicKeyTemplate, uint ulPublicKeyAttributeCount, [In, Out] CkAttribute[] pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
}
