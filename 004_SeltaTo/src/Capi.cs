using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using SeltaTo.DataTypes;
using SeltaTo.Exceptions;
using SeltaTo.Flags;

namespace SeltaTo {
    /// <summary>
    /// Herhangi bir kriptografi şirketinin api sınıfından miras alınacak
    /// temel api sınıfı.
    /// Bazı durumlarda işlemler fonksiyondan fonksiyona geçerken için
    /// hata kontrol yapılıyor.
    /// Bazı fonksiyonlar dll'den doğrudan çağırılmadan önce private bölümde    
    /// gerekli çevirme işlemelri yapılıp çağrılıyor.    
    /// </summary>
    public class Capi : IDisposable {
        /// <summary>
        /// Dll nesnesi tutmak için kullanılan yönetilmeyen handle 
        /// </summary>
        private IntPtr hLib;

        /// <summary>
        /// Yönetilmeyen DLL'leri yüklemek için kullanılan assembly adı 
        /// </summary>
        private const string kernel32 = "kernel32.dll";

        #region "Native DLL Methods"

        /// <summary>
        /// Yönetilmeyen bir dll yüklemek için kullanılacak
        /// win32 metodu
        /// </summary>
        /// <param name="lpLibFileName">Dosya Adı</param>
        /// <returns>Dlle ilişkin handlenin pointerını döndürür</returns>
        [DllImport(kernel32)]
        private static extern IntPtr LoadLibrary(string lpLibFileName);

        /// <summary>
        /// Yönetimeyen bir dll'i serbest bırakmak için kullanılan
        /// win32 metodu
        /// </summary>
        /// <param name="hLibModule">Pointer olarak dll handle tanımlayıcısı</param>
        /// <returns>True hatasız, false hatalı</returns>
        [DllImport(kernel32)]
        private static extern bool FreeLibrary(IntPtr hLibModule);

        /// <summary>
        /// Yüklenmiş olan yönetilmeyen dll'de verilmiş olan fonksiyonun
        /// sırasını döndürür.
        /// </summary>
        /// <param name="hModule">Yüklenmiş dll'e ilişkin handle anahtarı pointer olarak</param>
        /// <param name="lpProcName">Fonksiyon adı</param>
        /// <returns>Fonsiyonun çalıştırılacağı adresin pointerını döndürür.</returns>
        [DllImport(kernel32, CharSet=CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        #endregion

        /// <summary>
        /// Yönetilmeyen bir dll yüklemeyi tetikleyen ve yükleme yapan,
        /// yüklenemezse hata atan constructor
        /// </summary>
        /// <param name="fileName">Yönetilmeyen dllin adı</param>
        public Capi(string fileName) {
            // The handle is assigned and tested in one expression, so hLib stays IntPtr.Zero when
            // loading fails and the constructor throws. No instance is returned in that case, so
            // Dispose is never reached with an unloaded module.
            if ((hLib = LoadLibrary(fileName)) == IntPtr.Zero) {
                //Modül Yüklenemedi
                throw new ModuleNotLoadedException("Modul yuklenemedi. Modul adi:" + fileName);
            }
        }

        #region "Genel İşlevler (General Purpose Functions)"

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan ve dolayısıyla da yönetilen kapı işlevi içinde 
        /// bulundurduğumuz C_Initialize'i pinvoke etmek için kullanılan metod
        /// </summary>
        public void Initialize() {
            //dll'den kapı işlevine bağlantı pointerı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Initialize");

            //pointer'ı c_initialize delegate haline çevirip getiriyor.
            C_Initialize delForC_Initialize = (C_Initialize)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Initialize)));

            //IntPtr.Zero, default olarak, bir parametre kullanmaktan kaçınmayı sağlar.
            CKR ret = delForC_Initialize(IntPtr.Zero);

            //C_Initialize'den dönen degerin geçerli olup olmadığı kontrol ediliyor(Bkz Method).
            checkReturnValue(ret);
        }


        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Finalize pinvoke etmek için kullanılan metod
        /// </summary>
        public void Finalize_() {
            //dll den C_Finalize kapı işlevinin pointerı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Finalize");

            //pointerdan kapı işlevi temsilcisi hazırlanıyor.
            C_Finalize delForC_Finalize = (C_Finalize)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Finalize)));

            //c_finalize pinvoke ediliyor.
            CKR ret = delForC_Finalize(IntPtr.Zero);

            //C_Finalize'dan dönen degerin geçerli olup olmadığı kontrol ediliyor.
            try {
                // The catch only rethrows, so the behaviour matches calling checkReturnValue
                // directly. A CRYPTOKI_NOT_INITIALIZED result, for example, still propagates out
                // of Dispose.
                checkReturnValue(ret);
            } catch (Exception) {
                // Rethrows with the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GetInfo pinvoke etmek için kullanılan metod
        /// </summary>
        public CkInfo GetInfo() {
            //Dll den kapı işlevi bağlantı pointerı alınıyor.
            IntPtr fP = GetFunctionPtr("C_GetInfo");

            //Kapı işlevi temsilcisi oluşturuyor
            C_GetInfo delForGetInfo = (C_GetInfo)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetInfo)));

            //Geri dönüşlerde yapı dolduruluyor
            CkInfo info = new CkInfo();

            //Cı dilinden ilgili verileri almak
            CKR ret = delForGetInfo(ref info);
            // The struct is filled by the driver through ref. On failure the exception is thrown
            // before the partly filled struct can be returned.
            checkReturnValue(ret);

            // The struct filled by the driver.
            return info;
        }


        /// <summary>
        /// Dönen değerin geçerliliği kontrol edilip, değere göre exception atan metod.
        /// </summary>
        /// <param name="i">Kapı işlevlerinden dönen deger</param>
        private void checkReturnValue(CKR i) {
            // Every wrapper funnels its CKR through here, so any code other than OK ends the call
            // with an exception. A few codes get dedicated exception types, and everything else
            // becomes a CardusException that carries the raw code.
            switch (i) {
                // Success is the only code that returns normally.
                case CKR.OK:
                    return;
                // An unknown slot ID gets its own exception type.
                case CKR.SLOT_ID_INVALID:
                    //Geçersiz bir slot
                    throw new SlotIdInvalidException();
                // A general driver failure gets its own exception type.
                case CKR.FUNCTION_FAILED:
                    //Geçersiz bir fonksiyon bağlantı adresi
                    throw new FunctionFailedException();
                // Thrown when the export exists but the driver does not implement the function.
                case CKR.FUNCTION_NOT_SUPPORTED:
                    throw new FunctionNotSupportedException();
                // Thrown when another operation is already in progress on the session.
                case CKR.OPERATION_ACTIVE:
                    //zaten işlemde
                    throw new OperationActiveException();
                // Thrown on a repeated Initialize.
                case CKR.CRYPTOKI_ALREADY_INITIALIZED:
                    //Cryptoki zaten initialize edilmiş
                    throw new CryptokiAlreadyInitializedException();
                // Thrown for a wrong PIN.
                case CKR.PIN_INCORRECT:
                    //Yanlış PIN.
                    throw new PinIncorrectException();
                // Thrown for a locked PIN.
                case CKR.PIN_LOCKED:
                    //PIN kilitli.
                    throw new PinLockedException();
                // Thrown for a closed or unknown session handle.
                case CKR.SESSION_HANDLE_INVALID:
                    //Geçersiz session.
                    throw new SessionHandleInvalidException();
                // Codes not listed above, such as buffer-too-small or user-not-logged-in, all
                // arrive here. Callers must inspect the code inside the CardusException to tell
                // them apart.
                default:
                    throw new CardusException(i);
            }
        }

        #endregion
        #region "Slot ve Token İşlemleri (Slot and Token Functions)"

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GetSlotList pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="tokenPresent">True sadece token içeren slot'lar, 
        /// False tüm slotlar</param>
        /// <returns>Slot listesi dizisi döndürülür</returns>
        public uint[] GetSlotList(bool tokenPresent) {
            //dll den c_getslotlist kapı işlevi pointerı alınıyor
            IntPtr fP = GetFunctionPtr("C_GetSlotList");

            //Kapı işlevi temsilcisi pointerdan oluşturuluyor.
            C_GetSlotList delForGetSlotList =	//delegate for get slot list
                (C_GetSlotList)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetSlotList)));

            //geri dönüş tanımlanıyor
            uint arrayLength = 0;

            //kapı işlevi pinvoke ediliyor
            CKR ret = delForGetSlotList(tokenPresent, null, ref arrayLength);
            // First pass of the PKCS#11 two-call pattern: a null buffer asks only for the slot
            // count in arrayLength.
            checkReturnValue(ret);

            //Daha sonra pointer ile alınacak olan slotların tanımlanması
            //(Pin edilecek)
            uint[] slotList = new uint[arrayLength];
            //Dll'den pinlenmiş şekilde verilerin alınması
            ret = delForGetSlotList(tokenPresent, slotList, ref arrayLength);
            // The slot count can change between the two calls, for example when a reader is
            // plugged in. If it grows, the driver reports a too-small buffer, which ends up in the
            // default branch as a CardusException.
            checkReturnValue(ret);

            //Dllden alınan slotlist'in geri döndürülmesi
            return slotList;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan C_GetSlotInfo pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="slotID">Slot id</param>
        /// <returns>SlotInfo Yapısı</returns>
        public SlotInfo GetSlotInfo(uint slotID) {
            //dll den c_getslotinfo kapı işlevi pointerı alınıyor
            IntPtr fP = GetFunctionPtr("C_GetSlotInfo");

            //Kapı işlevi temsilcisi pointerdan oluşturuluyor.
            C_GetSlotInfo delForGetSlotInfo = (C_GetSlotInfo)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetSlotInfo)));

            //Bilgilerin aktarılacağı yapının oluşturulması.
            SlotInfo slotInfo = new SlotInfo();

            //kapı işlevi pinvoke ediliyor
            CKR ret = delForGetSlotInfo(slotID, ref slotInfo);

            //Geri dönen değer kontrol ediliyor.
            checkReturnValue(ret);
            // Returned only after an OK result; otherwise the exception ends the call first.
            return slotInfo;

        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan C_GetTokenInfo pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="slotID">Slot id</param>
        /// <returns>TokenInfo yapısı</returns>
        public TokenInfo GetTokenInfo(uint slotID) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_GetTokenInfo");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_GetTokenInfo delGetTokenInfo = (C_GetTokenInfo)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetTokenInfo)));

            //Bilgilerin aktarılması için olan yapı oluşturuluyor
            TokenInfo tokenInfo = new TokenInfo();


            //Kapı işlevi pinvoke ediliyor.
            CKR ret = delGetTokenInfo(slotID, ref tokenInfo);

            //Geri dönen değer kontrol ediliyor.
            checkReturnValue(ret);


            // Returned only after an OK result; otherwise the exception ends the call first.
            return tokenInfo;
        }

        #endregion
        #region "Session Process"
        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_OpenSession pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="slotID">Slot id</param>
        /// <param name="readOnly">Session başarıyla kurulduktan sonra tokenden okuma mı (True), okuma ve yazma mı (False) yapılacak</param>
        /// <returns>Geçerli session</returns>
        public uint OpenSession(
            uint slotID,
            bool readOnly) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_OpenSession");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_OpenSession delForOpenSession = (C_OpenSession)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_OpenSession)));

            //İşlemler için gerekli flaglar ayarlanıyor (CKF_SERIAL_SESSION)
            uint flags = 4u;
            // Adding CKF_RW_SESSION gives flags 6, a read/write session; read-only sessions keep
            // 4.
            if (!readOnly) {
                //Okuma ve yazmak için flaglar ayarlanıyot (CKF_RW_SESSION).
                flags |= 2u;
            }

            //Session'un geri döndürüleceği değer yapısı oluştuluyor.
            uint hSession = 0;
            //bildirimler için NULL gönderilmiş Applicationdan.
            uint applicationData = 0;

            //Kapı işlevinden gelen geri dönüş
            CKR ret = delForOpenSession(slotID, flags, ref applicationData, 0, ref hSession);
            // Checked before the handle is returned.
            checkReturnValue(ret);

            // The session handle is valid only after an OK result; it is 0 if the call never wrote
            // it.
            return hSession;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_WaitForSlotEvent pinvoke etmek için kullanılan metod
        /// </summary>
        public void WaitForSlotEvent(
            bool block,
            ref uint slotId) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_WaitForSlotEvent");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_WaitForSlotEvent delForC_WaitForSlotEvent = (C_WaitForSlotEvent)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_WaitForSlotEvent)));

            // Reserved pointer argument; it is passed as a reference to zero.
            uint reserved = 0;

            // Flag 0x01 is CKF_DONT_BLOCK and is sent when block is false, requesting the
            // non-blocking mode. In that mode, when no event is pending, the driver returns
            // CKR_NO_EVENT, which becomes a CardusException.
            CKR ret = delForC_WaitForSlotEvent(
                (uint)(block ? 0x00 : 0x01),
                ref slotId,
                ref reserved);
            // Checked before slotId is relied on.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_CloseSession pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Kapatılacak olan session</param>
        public void CloseSession(uint hSession) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_CloseSession");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_CloseSession delForCloseSession = (C_CloseSession)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_CloseSession)));
            // Any object handles that belong to this session become invalid once the session is
            // closed.
            CKR ret = delForCloseSession(hSession);
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Login pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="type">Kullanıcı tipi</param>
        /// <param name="pin">PIN</param>
        public void Login(uint hSession, CKU type, string pin) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Login");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Login delForLogin = (C_Login)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Login)));

            // The PIN is copied into unmanaged ANSI memory, but the length passed is the string's
            // character count. That equals the byte count only when every character maps to a
            // single ANSI byte.
            IntPtr pinPtr = Marshal.StringToCoTaskMemAnsi(pin);
            CKR ret;
            try {
                ret = delForLogin(hSession, type, pinPtr, Convert.ToUInt32(pin.Length));
            } finally {
                Marshal.ZeroFreeCoTaskMemAnsi(pinPtr);
            }
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_CloseAllSessions pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="slotID">Session'ın tüm sessionlarının kapatılacağı slot id</param>
        public void CloseAllSessions(uint slotID) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_CloseAllSessions");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_CloseAllSessions delForCloseAllSessions = (C_CloseAllSessions)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_CloseAllSessions)));

            // Closes every session on the slot, including sessions opened elsewhere in the process
            // through this driver, since PKCS#11 scopes them per application.
            CKR ret = delForCloseAllSessions(slotID);

            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Logout pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        public void Logout(uint hSession) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Logout");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Logout delForLogout = (C_Logout)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Logout)));

            // Logout applies to all sessions of the application on that token, not just hSession.
            CKR ret = delForLogout(hSession);

            // Checked after the driver call.
            checkReturnValue(ret);
        }
        #endregion
        #region "Obje Fonksiyonları (Object Functions)"
        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_FindObjectsInit pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pTemplate">Bulunacak olan objenin içermesi gereken öznitelikler</param>
        public void FindObjectsInit(uint hSession, CkAttribute[] pTemplate) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_FindObjectsInit");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_FindObjectsInit delC_FindObjectsInit = (C_FindObjectsInit)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_FindObjectsInit)));

            // Placeholder value; one of the two branches below always overwrites it.
            CKR ret = CKR.OK;

            //Test edilen öznitelikleri kullanmadan tüm nesneleri getir
            if (pTemplate == null || pTemplate.Length == 0) {
                ret = delC_FindObjectsInit(hSession, null, 0);
            }
            else {
                // The array length is passed as the attribute count, so it must match the number
                // of valid entries.
                ret = delC_FindObjectsInit(hSession, pTemplate, (uint)pTemplate.Length);
            }

            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_FindObjects pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="maxCount">En fazla bulunacak obje sayısı</param>
        /// <returns>Bulunan objelerin handle'ları</returns>
        public uint[] FindObjects(uint hSession, uint maxCount) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_FindObjects");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_FindObjects delC_FindObjects = (C_FindObjects)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_FindObjects)));

            // maxCount is the buffer capacity. A maxCount of 0 creates an empty buffer, so at most
            // nothing can be returned.
            uint[] deviceHandles = new uint[maxCount];
            uint deviceCount = 0;

            CKR ret = delC_FindObjects(hSession, deviceHandles, maxCount, ref deviceCount);

            // Checked before deviceCount is used.
            checkReturnValue(ret);

            // deviceCount can be smaller than maxCount. Only the filled prefix is returned, and an
            // empty array means the search found nothing more.
            uint[] _deviceHandles = new uint[deviceCount];
            // Copies exactly deviceCount entries, which is never more than maxCount.
            for (int i = 0; i < deviceCount; i++) {
                _deviceHandles[i] = deviceHandles[i];
            }
            // A fresh array of exactly deviceCount handles.
            return _deviceHandles;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_FindObjectsFinal pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        public void FindObjectsFinal(uint hSession) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_FindObjectsFinal");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_FindObjectsFinal delC_FindObjectsFinal = (C_FindObjectsFinal)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_FindObjectsFinal)));
            // Ends the search, after which a new FindObjectsInit can start.
            CKR ret = delC_FindObjectsFinal(hSession);
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GetAttributeValue pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="hObject">Obje nesnesi</param>
        /// <param name="pTemplate">Alınacak öznitelikler</param>
        public void GetAttributeValue(uint hSession, uint hObject, CkAttribute[] pTemplate) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_GetAttributeValue");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_GetAttributeValue delC_GetAttributeValue = (C_GetAttributeValue)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetAttributeValue)));

            // Attributes are fetched one at a time, so the first failing attribute throws. Entries
            // before it are already filled, and entries after it are left untouched.
            for (int i = 0; i < pTemplate.Length; i++) {
                CKR ret = delC_GetAttributeValue(hSession, hObject, ref pTemplate[i], 1);
                // Checked for each attribute in turn.
                checkReturnValue(ret);
            }
        }


        #endregion

        /// <summary>
        /// Sign Process
        /// 
        ///  Siyasada bulunan hemen hemen tüm imzalama cihazarı
        /// üreticilerinde kullanılan ortak C_SignInit metodu pinvoke etmek
        /// için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pMechanism">Mechanic seçimi ckm_sha1</param>
        /// <param name="hKey">HKey, Private_key DataTypes.HendlerPair=> HandlerPair</param>
        public void SignInit(
            uint hSession,
            Mechanism pMechanism,
            uint hKey
            ) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_SignInit");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_SignInit delForSignInit = (C_SignInit)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_SignInit)));

            // The mechanism struct is passed by ref to a local copy, so the caller's Mechanism is
            // never modified.
            CKR ret = delForSignInit(
                hSession,
                ref pMechanism,
                hKey);

            // Checked after the driver call.
            checkReturnValue(ret);

        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan ve C_Sign adlı pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pData">İmzalanacak veri</param>
        /// <returns>İmzalı veri</returns>

        public byte[] Sign(
            uint hSession,
            byte[] pData) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Sign");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Sign delForSign = (C_Sign)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Sign)));

            // pSigLen goes in as the capacity of pSignature and comes back as the signature length
            // actually written. Both must stay equal to the array size.
            uint pSigLen = 1024;
            byte[] pSignature = new byte[1024];

            // Single call with a preallocated 1024-byte buffer, unlike the query-first pattern
            // used by Digest, Decrypt and Encrypt. A signature longer than the capacity comes back
            // as a non-OK code.
            CKR ret = delForSign(
                hSession,
                pData,
                (uint)pData.Length,
                pSignature,
                ref pSigLen);

            // Checked before pSigLen is used.
            checkReturnValue(ret);

            // Trims the result to the returned length. For example, a 2048-bit RSA key yields
            // pSigLen 256, so the 256 meaningful bytes are copied out of the 1024-byte buffer.
            byte[] _pSignature = new byte[pSigLen];
            System.Array.Copy(pSignature, 0, _pSignature, 0, pSigLen);

            // A copy of the signature, exactly pSigLen bytes long.
            return _pSignature;
        }

        /// <summary>
        /// 
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_SetAttributeValue pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Açık session</param>
        /// <param name="hObject">Obje handle</param>
        /// <param name="pTemplate">Test edilecek olan öznitelikler</param>
        public void SetAttributeValue(
            uint hSession,
            uint hObject,
            CkAttribute[] pTemplate
            ) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_SetAttributeValue");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_SetAttributeValue delForC_SetAttributeValue = (C_SetAttributeValue)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_SetAttributeValue)));

            // Attributes are set one call per attribute, not as one atomic template. If a later
            // attribute fails, the earlier ones stay changed on the object.
            for (int i = 0; i < pTemplate.Length; i++) {
                CKR ret = delForC_SetAttributeValue(hSession, hObject, ref pTemplate[i], 1);
                // Checked for each attribute in turn.
                checkReturnValue(ret);
            }
        }
        #region "Obje manüpilasyon (Obje manipulation)"
        /// <summary>
        /// 
        /// 
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_CreateObject pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">C_OpenSession</param>
        /// <param name="pTemplate">Oluşturulacak olan objenin özniteliği</param>
        /// <returns>Oluşturulan objenin hadle identificeri</returns>
        public uint CreateObject(
            uint hSession,
            CkAttribute[] pTemplate) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_CreateObject");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_CreateObject delForCreateObject = (C_CreateObject)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_CreateObject)));

            //Gelecek olan objenin tutulacağı bir değişken
            uint hObject = 0;

            // A null template throws NullReferenceException on Length before the driver is called;
            // unlike FindObjectsInit, no empty-template path exists.
            CKR ret = delForCreateObject(hSession, pTemplate, (uint)pTemplate.Length, ref hObject);
            // Checked before the handle is returned.
            checkReturnValue(ret);
            // Returned only after success; the driver writes hObject.
            return hObject;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DestroyObject pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Açık olan session</param>
        /// <param name="hObject">Yok edilecek olan objenin handlel</param>
        /// <returns>Yok edilen objenin hadle id döndürülür</returns>
        public uint DestroyObject(uint hSession, uint hObject) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DestroyObject");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DestroyObject delForDestroyObject = (C_DestroyObject)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DestroyObject)));

            // Asks the driver to destroy the object.
            CKR ret = delForDestroyObject(hSession, hObject);
            // Checked before the handle is returned.
            checkReturnValue(ret);
            // Returns the same handle that was passed in. After success that handle no longer
            // refers to an object and must not be reused.
            return hObject;
        }

        #endregion

        /// <summary>
        /// Device initialization
        /// 
        /// Piyasada bulunan tüm imzalama cihazı sağlayıcılarında ortak
        /// olan C_InitToken metodunu çağırmak için kullanılan metod
        /// </summary>
        /// <param name="slotID">Slot id</param>
        /// <param name="pPin">Pin</param>
        /// <param name="pLabel">Token ismi</param>
        public void InitToken(uint slotID, string pPin, string pLabel) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_InitToken");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_InitToken delForC_InitToken = (C_InitToken)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_InitToken)));

            //Byte'a çevirme işlemleri
            byte[] label = System.Text.Encoding.UTF8.GetBytes(pLabel);
            // C_InitToken expects a fixed 32-byte label padded with spaces. Longer UTF-8 labels
            // are cut to 32 bytes, which can split a multi-byte character.
            List<byte> listLabel = new List<byte>(label);

            // Labels longer than 32 bytes are trimmed.
            if (listLabel.Count > 32) {
                // Drops the bytes beyond index 31.
                listLabel.RemoveRange(32, listLabel.Count - 32);
            }
            // The do/while always appends at least one space before checking the count. A label
            // that is already exactly 32 bytes, or longer before trimming, therefore leaves as 33
            // bytes, while shorter labels reach exactly 32.
            do {
                // Appends a space as padding.
                listLabel.Add((byte)'\x0020');
            } while (listLabel.Count < 32);

            // The PIN goes over as UTF-8 bytes with an explicit length and no terminator, matching
            // C_SetPIN and C_InitPIN.
            byte[] pin = System.Text.Encoding.UTF8.GetBytes(pPin);
            // The label is passed as a byte array.
            CKR ret = delForC_InitToken(slotID, pin, (uint)pin.Length, listLabel.ToArray());
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_SetPIN pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Açık session</param>
        /// <param name="oldPin">Eski PIN</param>
        /// <param name="newPin">Yeni PIN</param>
        public void SetPIN(uint hSession, string oldPin, string newPin) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_SetPIN");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_SetPIN delForC_SetPIN = (C_SetPIN)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_SetPIN)));
            // Both PINs are passed as UTF-8 byte arrays with their byte lengths, so non-ASCII PINs
            // count bytes rather than characters.
            byte[] _oldPin = System.Text.Encoding.UTF8.GetBytes(oldPin);
            // The new PIN is encoded the same way as the old one.
            byte[] _newPin = System.Text.Encoding.UTF8.GetBytes(newPin);
            // Both PINs are passed with their byte lengths.
            CKR ret = delForC_SetPIN(
                hSession,
                _oldPin,
                (uint)_oldPin.Length,
                _newPin,
                (uint)_newPin.Length);

            // Checked after the driver call.
            checkReturnValue(ret);
        }
        #region "Anahtar Üreme (Key Generation)"

        /// <summary>
        /// 
        /// Piyasada bulunan tüm imzalama sağlayıcılarındaki ortak olan kapı 
        /// işlevi içindeki C_GenerateKeyPair'i pinvoke etmek için kullanılan
        /// metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pMechanism">Mekanizma algoritması C_KEYPAIR_GEN</param>
        /// <param name="pPublicKeyTemplate">Açık anahtar</param>
        /// <param name="pPrivateKeyTemplate">Gizli anahtar</param>
        /// <returns>Geri dönüş HandlerPair, açık ve gizli anahtarın handleri</returns>
        public KeyPairHandler GenerateKeyPairSiecap(
            uint hSession,
            Mechanism pMechanism,
            CkAttribute[] pPublicKeyTemplate,
            CkAttribute[] pPrivateKeyTemplate) {

            // Resolving the export fails fast when the driver does not provide C_GenerateKeyPair.
            IntPtr fP = GetFunctionPtr("C_GenerateKeyPair");

            // Creates the delegate from the resolved export.
            C_GenerateKeyPair delForGenerateKeyPair = (C_GenerateKeyPair)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GenerateKeyPair)));

            // Both handle fields start at 0 and are overwritten only by the driver.
            KeyPairHandler hkpHandlePair = new KeyPairHandler();

            // Both handles are written through ref.
            CKR ret = delForGenerateKeyPair(
                hSession,
                ref pMechanism,
                pPublicKeyTemplate,
                (uint)pPublicKeyTemplate.Length,
                pPrivateKeyTemplate,
                (uint)pPrivateKeyTemplate.Length,
                ref hkpHandlePair.HPublicKey,
                ref hkpHandlePair.HPrivateKey);

            // The reinterpretation below is reached only on an OK result.
            checkReturnValue(ret);

            // After the native call, each returned handle value is reinterpreted as an address,
            // and one uint read from that address replaces it. This is the only difference from
            // GenerateKeyPair, so the method suits only drivers that return handles in that form.
            IntPtr handleAddress = new System.IntPtr((int)hkpHandlePair.HPublicKey);
            hkpHandlePair.HPublicKey = (uint)Data.GetUInt(handleAddress, 1)[0];
            // The same read is applied to the private key, so both fields end up holding the
            // values stored at the returned addresses.
            handleAddress = new System.IntPtr((int)hkpHandlePair.HPrivateKey);
            hkpHandlePair.HPrivateKey = (uint)Data.GetUInt(handleAddress, 1)[0];

            // Holds the values read from the returned addresses.
            return hkpHandlePair;
        }
        #endregion

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GenerateKeyPair pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pMechanism">Mekanizma algoritması C_KEYPAIR_GEN</param>
        /// <param name="pPublicKeyTemplate">Açık anahtar</param>
        /// <param name="pPrivateKeyTemplate">Gizli anahtar</param>
        /// <returns>Geri dönüş HandlerPair, açık ve gizli anahtarın handleri</returns>		
        public KeyPairHandler GenerateKeyPair(
            uint hSession,
            Mechanism pMechanism,
            CkAttribute[] pPublicKeyTemplate,
            CkAttribute[] pPrivateKeyTemplate) {

            // Resolves the same export as GenerateKeyPairSiecap.
            IntPtr fP = GetFunctionPtr("C_GenerateKeyPair");

            // Creates the delegate from the resolved export.
            C_GenerateKeyPair delForGenerateKeyPair = (C_GenerateKeyPair)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GenerateKeyPair)));

            // Both handle fields start at 0.
            KeyPairHandler hkpHandlePair = new KeyPairHandler();

            // Both handles are written straight into the fields of hkpHandlePair through ref, and
            // the method returns them unchanged.
            CKR ret = delForGenerateKeyPair(
                hSession,
                ref pMechanism,
                pPublicKeyTemplate,
                (uint)pPublicKeyTemplate.Length,
                pPrivateKeyTemplate,
                (uint)pPrivateKeyTemplate.Length,
                ref hkpHandlePair.HPublicKey,
                ref hkpHandlePair.HPrivateKey);

            // On failure both handles are discarded with the exception.
            checkReturnValue(ret);

            // Holds the handles exactly as the driver wrote them.
            return hkpHandlePair;

        }
        #region "Oturum İşlemleri (Session Functions)"

        #region "Genel Amaçlı işlevler (General Purpose Functions)"
        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GenerateKey pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pMechanism">Mekanizma algoritması C_KEY_GEN</param>
        /// <param name="pTemplate">Anahtar kancası özellikleri</param>
        /// <returns>Geri dönüş</returns>
        public uint GenerateKey(
            uint hSession,
            Mechanism pMechanism,
            CkAttribute[] pTemplate) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_GenerateKey");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_GenerateKey delForGenerateKey = (C_GenerateKey)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GenerateKey)));

            // Stays 0 until the driver writes the new handle.
            uint hKey = 0;

            // hKey is 0 until the driver writes the new key's handle, and it is only returned
            // after an OK result.
            CKR ret = delForGenerateKey(
                hSession,
                ref pMechanism,
                pTemplate,
                (uint)pTemplate.Length,
                ref hKey);
            // Checked before hKey is returned.
            checkReturnValue(ret);
            // Returned only after success.
            return hKey;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_InitPIN pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pin">Yapmak istenen oturumun PIN'i</param>
        public void InitPIN(uint hSession, string pin) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_InitPIN");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_InitPIN delForC_InitPIN = (C_InitPIN)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_InitPIN)));

            // The byte length of the encoded PIN, not the string's character count, is what is
            // passed.
            byte[] _pPin = System.Text.Encoding.UTF8.GetBytes(pin);
            // Passes the encoded PIN bytes and their length.
            CKR ret = delForC_InitPIN(hSession, _pPin, (uint)_pPin.Length);
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        #endregion
        #region "Session Gösterme Fonksiyonları (Session Navigation Functions)"
        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_GetSessionInfo pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <returns>SessionInfo yapısı içinde gerekli veriler döndürülür</returns>
        public SessionInfo GetSessionInfo(uint hSession) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_GetSessionInfo");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_GetSessionInfo delForGetSessionInfo = (C_GetSessionInfo)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetSessionInfo)));
            // Filled by the driver through ref.
            SessionInfo sessionInfo = new SessionInfo();
            // The struct is filled through ref and returned only after an OK result.
            CKR ret = delForGetSessionInfo(hSession, ref sessionInfo);
            // Checked before the struct is returned.
            checkReturnValue(ret);
            // Returned only after success.
            return sessionInfo;
        }


        #endregion
        #region "Mesaj Özeti (Message Digesting)"

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DigestInit pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pMechanism">Mekanizma algoritması CKM_SHA1</param>		
        public void DigestInit(uint hSession, Mechanism pMechanism) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DigestInit");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DigestInit delForC_DigestInit = (C_DigestInit)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DigestInit)));

            // C_DigestInit starts an operation. Calling it again on the same session before the
            // digest finishes yields OPERATION_ACTIVE.
            CKR ret = delForC_DigestInit(hSession, ref pMechanism);
            // Checked after the driver call.
            checkReturnValue(ret);

        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DigestUpdate pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pPart">Güncellemek istenen veri</param>
        public void DigestUpdate(uint hSession, byte[] pPart) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DigestUpdate");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DigestUpdate delForC_DigestUpdate = (C_DigestUpdate)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DigestUpdate)));

            // A null pPart throws NullReferenceException on Length before any native call.
            CKR ret = delForC_DigestUpdate(hSession, pPart, (uint)pPart.Length);
            // Checked after the driver call.
            checkReturnValue(ret);
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DigestFinal pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <returns>Byte dizisi olarak özet geri döndürülür</returns>
        public byte[] DigestFinal(uint hSession) {
            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DigestFinal");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DigestFinal delForC_DigestFinal = (C_DigestFinal)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DigestFinal)));

            // A zero length with a null buffer marks the size-only request.
            uint pDigestLen = 0;
            // Null marks the size-only request.
            byte[] pDigest = null;

            // Length query: with a null output buffer the driver only fills pDigestLen. The buffer
            // is then sized from that value and the call is repeated to receive the bytes.
            CKR ret = delForC_DigestFinal(hSession, pDigest, ref pDigestLen);
            // Checked before the length is used.
            checkReturnValue(ret);

            // For SHA-1, pDigestLen comes back as 20, so a 20-byte array is allocated for the
            // second call.
            pDigest = new byte[pDigestLen];

            // Second call, which receives the digest bytes.
            ret = delForC_DigestFinal(hSession, pDigest, ref pDigestLen);
            // Checked before the digest is returned.
            checkReturnValue(ret);

            // Holds exactly the pDigestLen bytes the driver wrote.
            return pDigest;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Digest pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pData">Digest edilecek veri</param>
        /// <returns>Byte dizisi olarak özet geri döndürülür</returns>
        public byte[] Digest(uint hSession, byte[] pData) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Digest");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Digest delForC_Digest = (C_Digest)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_Digest)));

            // Zero length for the size-only request.
            uint pDigestLen = 0;
            // Null marks the size-only request.
            byte[] pDigest = null;

            // Same two-call pattern as DigestFinal. pData is sent in both calls, and under PKCS#11
            // a successful length query does not end the digest operation.
            CKR ret = delForC_Digest(hSession, pData, (uint)pData.Length, pDigest, ref pDigestLen);
            // Checked before the length is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pDigest = new byte[pDigestLen];
            // Second call, which receives the digest bytes.
            ret = delForC_Digest(hSession, pData, (uint)pData.Length, pDigest, ref pDigestLen);
            // Checked before the digest is returned.
            checkReturnValue(ret);

            // Holds the digest bytes written by the second call.
            return pDigest;

        }


        #endregion
        #region "Şifre Çözme İşlevleri (Decrypting Functions)"

        /// <summary>
        /// Siyasada bulunan hemen hemen tüm imzalama cihazı üreticilerinde 
        /// kullanılan ortak C_DecryptInit pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="mechanism">Mekanizma algoritması CKM_RSA_PKCS </param>
        /// <param name="hKey">Anahtar</param>		
        public void DecryptInit(
            uint hSession,
            Mechanism mechanism,
            uint hKey
            ) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DecryptInit");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DecryptInit delForDecryptInit = (C_DecryptInit)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DecryptInit)));

            // Only one decrypt operation can be active per session. A second init before Decrypt
            // or DecryptFinal completes yields OPERATION_ACTIVE.
            CKR ret = delForDecryptInit(
                hSession,
                ref mechanism,
                hKey);

            // Checked after the driver call.
            checkReturnValue(ret);

        }


        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Decrpyt pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pEncryptedData">Şifresi çözülecek olan veri</param>
        /// <returns>Şifresi çıkan veri geri döndürülür</returns>
        public byte[] Decrypt(
            uint hSession,
            byte[] pEncryptedData) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Decrypt");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Decrypt delForDecrypt = (C_Decrypt)(Marshal.GetDelegateForFunctionPointer(                    // delegate for decrypt
                fP, typeof(C_Decrypt)));
            // A null buffer together with zero length is how the length query is requested.
            uint pDataLen = 0;
            // Null marks the size-only request.
            byte[] pData = null;

            // First call with a null output only reports the plaintext size. The second call
            // performs the decryption and ends the operation.
            CKR ret = delForDecrypt(
                hSession,
                pEncryptedData,
                (uint)pEncryptedData.Length,
                pData,
                ref pDataLen);

            // Checked before pDataLen is used.
            checkReturnValue(ret);

            // The size from the first call can be an upper bound. For padded mechanisms the second
            // call may lower pDataLen, so the array is trimmed after the second call.
            pData = new byte[pDataLen];

            // Second call, which performs the decryption.
            ret = delForDecrypt(
                hSession,
                pEncryptedData,
                (uint)pEncryptedData.Length,
                pData,
                ref pDataLen);

            // Checked before the data is returned.
            checkReturnValue(ret);

            // The returned array is trimmed to the length reported by the second call.
            if (pDataLen < pData.Length) {
                Array.Resize(ref pData, (int)pDataLen);
            }
            return pData;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Decrpyt pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pEncryptedData">Şifresi çözülecek olan veri</param>
        /// <param name="size">Şifresi çözülmüş verinin boyutunun alınacağı değer</param>
        /// <returns>Şifresi çıkan veri geri döndürülür</returns>
        public byte[] Decrypt(
            uint hSession,
            byte[] pEncryptedData,
            ref uint size) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Decrypt");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Decrypt delForDecrypt = (C_Decrypt)(Marshal.GetDelegateForFunctionPointer(                    // delegate for decrypt
                fP, typeof(C_Decrypt)));
            // The ref parameter doubles as the length argument. After the second call it holds the
            // length the driver actually wrote, which may be smaller than pData.Length.
            size = 0;
            // Null marks the size-only request.
            byte[] pData = null;

            // Size query; size is written through ref.
            CKR ret = delForDecrypt(
                hSession,
                pEncryptedData,
                (uint)pEncryptedData.Length,
                pData,
                ref size);

            // Checked before size is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pData = new byte[size];

            // Second call, which performs the decryption.
            ret = delForDecrypt(
                hSession,
                pEncryptedData,
                (uint)pEncryptedData.Length,
                pData,
                ref size);

            // Checked before the data is returned.
            checkReturnValue(ret);

            // size holds the length reported by the final call.
            return pData;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DecryptUpdate pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pEncryptedPart">Şifresi çözülecek bölüm</param>
        /// <returns>Çözülmüş olan bölüm geri döndürülür</returns>
        public byte[] DecryptUpdate(
            uint hSession,
            byte[] pEncryptedPart) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DecryptUpdate");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DecryptUpdate delForDecryptUpdate = (C_DecryptUpdate)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DecryptUpdate)));

            // Zero length with a null buffer requests only the size of this part.
            uint pulPartLen = 0;
            // Null marks the size-only request.
            byte[] pPart = null;

            // Length query for this part. An update may legitimately report 0 when the mechanism
            // is still buffering input that does not yet fill a block.
            CKR ret = delForDecryptUpdate(
                hSession,
                pEncryptedPart,
                (uint)pEncryptedPart.Length,
                pPart,
                ref pulPartLen);

            // Checked before the length is used.
            checkReturnValue(ret);

            // A zero length here yields an empty array, which is then passed to the second call.
            pPart = new byte[pulPartLen];

            // Second call, which produces the plaintext part.
            ret = delForDecryptUpdate(
                hSession,
                pEncryptedPart,
                (uint)pEncryptedPart.Length,
                pPart,
                ref pulPartLen);

            // Checked before the part is returned.
            checkReturnValue(ret);

            // The returned array is trimmed to the length reported by the second call, and may be
            // empty when no whole block was ready.
            if (pulPartLen < pPart.Length) {
                Array.Resize(ref pPart, (int)pulPartLen);
            }
            return pPart;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_DecryptFinal pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <returns>Şifresi çözülmüş son bölüm geri döndürülür</returns>
        public byte[] DecryptFinal(uint hSession) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_DecryptFinal");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_DecryptFinal delForDecryptFinal = (C_DecryptFinal)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_DecryptFinal)));

            // Zero length with a null buffer requests only the size of the final plaintext part.
            uint pulLastPartLen = 0;
            // Null marks the size-only request.
            byte[] pLastPart = null;

            // The remaining bytes of a multi-part decrypt are retrieved by the same
            // size-then-fetch sequence.
            CKR ret = delForDecryptFinal(
                hSession,
                pLastPart,
                ref pulLastPartLen);

            // Checked before the length is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pLastPart = new byte[pulLastPartLen];

            // Second call, which fetches the final part.
            ret = delForDecryptFinal(
                hSession,
                pLastPart,
                ref pulLastPartLen);

            // Checked before the part is returned.
            checkReturnValue(ret);

            // The returned array is trimmed to the length reported by the second call, and may be
            // empty.
            if (pulLastPartLen < pLastPart.Length) {
                Array.Resize(ref pLastPart, (int)pulLastPartLen);
            }
            return pLastPart;
        }

        #endregion
        #region "Şifreleme İşlevleri (Encryption Functions)"

        /// <summary>
        /// Siyasada bulunan hemen hemen tüm imzalama cihazı üreticilerinde 
        /// kullanılan ortak C_EncryptInit pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="mechanism">Mekanizma</param>
        /// <param name="hKey">Anahtar kancası</param>
        public void EncryptInit(
            uint hSession,
            Mechanism mechanism,
            uint hKey
            ) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_EncryptInit");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_EncryptInit delForEncryptInit = (C_EncryptInit)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_EncryptInit)));

            // Only one encrypt operation can be active per session. A second init before Encrypt
            // or EncryptFinal completes yields OPERATION_ACTIVE.
            CKR ret = delForEncryptInit(
                hSession,
                ref mechanism,
                hKey);

            // Checked after the driver call.
            checkReturnValue(ret);

        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_Encrpyt pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pData">Şifrelenecek olan veri</param>
        /// <returns>Şifresi yapılmış veri geri döndürülür</returns>
        public byte[] Encrypt(
            uint hSession,
            byte[] pData) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_Encrypt");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_Encrypt delForEncrypt = (C_Encrypt)(Marshal.GetDelegateForFunctionPointer(                    // delegate for encrypt
                fP, typeof(C_Encrypt)));
            // Zero length with a null buffer requests only the ciphertext size.
            uint pEncryptedDataLen = 0;
            // Null marks the size-only request.
            byte[] pEncryptedData = null;

            // Length query: no ciphertext is produced until the second call, which also ends the
            // single-part encrypt operation.
            CKR ret = delForEncrypt(
                hSession,
                pData,
                (uint)pData.Length,
                pEncryptedData,
                ref pEncryptedDataLen);

            // Checked before the length is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pEncryptedData = new byte[pEncryptedDataLen];

            // Second call, which performs the encryption.
            ret = delForEncrypt(
                hSession,
                pData,
                (uint)pData.Length,
                pEncryptedData,
                ref pEncryptedDataLen);

            // Checked before the ciphertext is returned.
            checkReturnValue(ret);

            // Holds the ciphertext bytes from the second call.
            return pEncryptedData;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_EncryptUpdate pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <param name="pPart">Şifresi yapılacak bölüm</param>
        /// <returns>Şifresi yapılarak geri döndürülür</returns>
        public byte[] EncryptUpdate(
            uint hSession,
            byte[] pPart) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_EncryptUpdate");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_EncryptUpdate delForEncryptUpdate = (C_EncryptUpdate)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_EncryptUpdate)));
            uint pulEncryptedPartLen = 0;
            // Null marks the size-only request.
            byte[] pEncryptedPart = null;

            // The driver may hold back input shorter than a block, so the reported part length can
            // be 0 or differ from pPart.Length.
            CKR ret = delForEncryptUpdate(
                hSession,
                pPart,
                (uint)pPart.Length,
                pEncryptedPart,
                ref pulEncryptedPartLen);

            // Checked before the length is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pEncryptedPart = new byte[pulEncryptedPartLen];

            // Second call, which produces the ciphertext part.
            ret = delForEncryptUpdate(
                hSession,
                pPart,
                (uint)pPart.Length,
                pEncryptedPart,
                ref pulEncryptedPartLen);

            // Checked before the part is returned.
            checkReturnValue(ret);

            // The returned array may be empty when input is still buffered.
            return pEncryptedPart;
        }

        /// <summary>
        /// Piyasada bulunan hemen hemen tüm kırıtografi sağlayıcılarında
        /// ortak olan kapı işlevi içinde 
        /// bulundurduğumuz C_EncryptFinal pinvoke etmek için kullanılan metod
        /// </summary>
        /// <param name="hSession">Session</param>
        /// <returns>Şifrelenmiş son bölüm geri döndürülür</returns>
        public byte[] EncryptFinal(uint hSession) {

            //dll den kapı işlevine bi bağlantı pointer'ı alınıyor.
            IntPtr fP = GetFunctionPtr("C_EncryptFinal");

            //Pointer'dan kapı işlevi temsilcisi alınıyor.
            C_EncryptFinal delForEncryptFinal = (C_EncryptFinal)(Marshal.GetDelegateForFunctionPointer(fP, typeof(C_EncryptFinal)));
            // Zero length with a null buffer requests only the size of the final part.
            uint pulLastEncryptedPartLen = 0;
            // Null marks the size-only request.
            byte[] pLastEncryptedPart = null;

            // Flushes what the previous updates buffered. Under PKCS#11 a successful call with a
            // real buffer ends the encryption operation.
            CKR ret = delForEncryptFinal(
                hSession,
                pLastEncryptedPart,
                ref pulLastEncryptedPartLen);

            // Checked before the length is used.
            checkReturnValue(ret);

            // Sized from the reported length.
            pLastEncryptedPart = new byte[pulLastEncryptedPartLen];

            // Second call, which fetches the final part.
            ret = delForEncryptFinal(
                hSession,
                pLastEncryptedPart,
                ref pulLastEncryptedPartLen);

            // Checked before the part is returned.
            checkReturnValue(ret);

            // Holds the final ciphertext bytes.
            return pLastEncryptedPart;
        }
        #endregion


        #endregion
        #region "Mekanizma Fonksiyonları"

        /// <summary>
        /// Anahtar üretim algoritmalarının ya da özel işlemlerin 
        /// tanıtılmasında kullanılan metot.
        /// </summary>
        /// <param name="slotId">Slot id</param>
        /// <param name="ckm">desteklenen mekanizma — CKM enum type </param>
        /// <returns>Mekanizma bilgilerini döndüren yapı</returns>
        public MechanismInfo GetMechanismInfo(uint slotId, CKM ckm) {
            // Throws before any native call when the driver does not export C_GetMechanismInfo.
            IntPtr fP = GetFunctionPtr("C_GetMechanismInfo");
            // The delegate is created from the exported address on every call, with no caching,
            // just like the other wrappers.
            C_GetMechanismInfo getMechanismInfo = (C_GetMechanismInfo)Marshal.GetDelegateForFunctionPointer(fP, typeof(C_GetMechanismInfo));
            // Filled by the driver through ref.
            MechanismInfo mechanismInfo = new MechanismInfo();
            // ckm is passed by value, and the struct is filled through ref by the driver.
            CKR ret = getMechanismInfo(slotId, ckm, ref mechanismInfo);
            // This method checks the code itself instead of calling checkReturnValue. Every non-OK
            // code therefore becomes a plain CardusException, including codes that other methods
            // map to specific exception types.
            if (ret != CKR.OK)
                throw new CardusException(ret);
            // Returned only after an OK result.
            return mechanismInfo;
        }
        #endregion

        /// <summary>
        /// Yönetilmeyen bir dll'den temsilci oluşturmak için kullanılan metod, 
        /// özellikle fonksiyon pointerlarını alırken kullanılabilir
        /// </summary>
        /// <param name="f">Fonksiyonun adı</param>
        /// <returns>Gidilecek olan adresin pointerını döndürür</returns>
        private IntPtr GetFunctionPtr(string f) {

            //dll den kapı işlevine bi bağlantı pointerı alınıyor.
            IntPtr fP = Capi.GetProcAddress(hLib, f);
            // GetProcAddress returns IntPtr.Zero when the driver does not export the name. Every
            // wrapper calls this before building its delegate, so a missing export surfaces as a
            // CardusException naming the function, and the native call is never reached.
            if (fP == IntPtr.Zero) {
                //kapı işlevi yok
                throw new CardusException(f + " metodu bulunamadi");
            }
            // Non-null at this point, because the zero case has already thrown.
            return fP;
        }


        /// <summary>
        /// Yönetilmeyen bir dll'i fserbest bırakan metod,
        /// iyi pratik olarak içerici yıkılma işleminde de kullanılıyor.
        /// </summary>
        public void Dispose() {
            //c_finalize kapı işlevi çağırılıyor
            Finalize_();
            // Finalize_ runs first, and if it throws, FreeLibrary is skipped and the module stays
            // loaded. The driver must still be loaded while C_Finalize executes, because its code
            // lives inside that module.
            if (!Capi.FreeLibrary(hLib)) {
                //Dll bırakılamadı
                throw new CardusException("dll birakilamadi");
            }
        }
    }
}
