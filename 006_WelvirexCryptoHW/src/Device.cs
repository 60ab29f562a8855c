/*
 * Wraps one PKCS#11 module. The constructor initializes it, and Slots enumerates the slots and
 * reads each one's certificates. Login opens the single session that the key generators reach
 * through the internal capi, hSession and slotId fields. Only one session is tracked at a time:
 * each Login logs out any earlier one, and Logout or CloseSession set the handle back to 0. The
 * Find and GetSlot methods filter the cached slot list and do not read the token again once it is
 * built. Login errors, except a locked PIN, are kept per slot for GetLoginError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SeltaTo;
using SeltaTo.Exceptions;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using ZalneRio;

namespace Welvirex.CryptoHW
{
	public class Device : IDisposable
	{
		#region Properties and Members

		/// <summary>
		/// The key generator classes read this directly and call the module on hSession. An
		/// hSession of 0 means no session is open.
		/// </summary>
		internal Capi capi;
		internal uint hSession;
		internal uint slotId;

		private Slot[] slots;

		#endregion Properties and Members

		#region Constructor

		public Device(string moduleName) : this(moduleName, false) { }

		public Device(string moduleName, bool forceInitialize)
		{
			capi = new Capi(moduleName);
			try
			{
				capi.Initialize();
			}
			catch (SeltaTo.Exceptions.CryptokiAlreadyInitializedException)
			{
				try
				{
					// If the module is already initialized, forceInitialize finalizes and
					// reinitializes it. Otherwise the existing initialization is kept and the
					// exception is dropped. A second already-initialized error after Finalize_ is
					// also ignored.
					if (forceInitialize)
					{
						capi.Finalize_();
						capi.Initialize();
					}
				}
				catch (SeltaTo.Exceptions.CryptokiAlreadyInitializedException)
				{

				}
			}
		}

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Sisteme takılı slotları döner
		/// </summary>
		public Slot[] Slots
		{
			get
			{
				// The list is built once and cached, so later token changes are not seen. Login
				// does replace the Certificates of the Slot object passed to it.
				if (slots == null)
				{
					List<Slot> slotList = new List<Slot>();
					uint[] slotIdList = capi.GetSlotList(false);
					byte[] slotNameByte = null;
					Slot slot = null;
					foreach (uint slotId in slotIdList)
					{
						slotNameByte = capi.GetSlotInfo(slotId).slotDescription;
						// The description is decoded as UTF-8 without trimming, so the blank
						// padding of the PKCS#11 field stays in the name.
						slot = new Slot(slotId, Encoding.UTF8.GetString(slotNameByte));
						slot.Certificates = getCerts(slot.Id);
						slotList.Add(slot);
					}
					slots = slotList.ToArray();
				}
				return slots;
			}
		}

		/// <summary>
		/// Opens its own session on the slot, so no login is needed. At most 50 certificate objects
		/// are read, and one that fails to parse is skipped. An error anywhere else yields an empty
		/// list.
		/// </summary>
		private List<CertificateInfo> getCerts(uint slotId)
		{
			try
			{
				uint session = capi.OpenSession(slotId, true);
				List<CertificateInfo> certList = new List<CertificateInfo>();

				CkAttribute[] t = new CkAttribute[] { new CkAttribute(CKA.CLASS, CKO.CERTIFICATE) };
				capi.FindObjectsInit(session, t);
				foreach (uint handle in capi.FindObjects(session, 50))
				{
					try
					{
						certList.Add(new CertificateInfo(CapiHelper.GetValue(capi, session, handle)));
					}
					catch (Exception ex)
					{
						string m = ex.Message;
					}
				}
				capi.FindObjectsFinal(session);
				capi.CloseSession(session);
				return certList;
			}
			catch (Exception e)
			{
				return new List<CertificateInfo>();
			}

		}


		/// <summary>
		/// Holds the last login error message for each slot id. An empty string means the last
		/// attempt did not fail, or is still running.
		/// </summary>
		private Dictionary<uint, string> loginErrors = new Dictionary<uint, string>();

		/// <summary>
		/// Seçili slota oturum açar
		/// </summary>
		public bool Login(Slot slot, string password)
		{
			try
			{
				//İlk Login
				if (!loginErrors.ContainsKey(slot.Id))
					loginErrors.Add(slot.Id, string.Empty);
				else
					loginErrors[slot.Id] = string.Empty;

				// slotId and hSession are set before the login succeeds and are not reset when it
				// fails.
				// An earlier session is logged out and closed first.
				if (hSession != 0)
					Logout();
				slotId = slot.Id;
				hSession = capi.OpenSession(slot.Id, false);
				// Logs in as CKU.USER; the other overloads differ only in the user type passed
				// here.
				capi.Login(hSession, CKU.USER, password);
				slot.Certificates = getCerts(slot.Id);
			}
			catch (PinLockedException)
			{
				// A locked PIN is passed up to the caller instead of being turned into false.
				throw;
			}
			catch (Exception ex)
			{
				loginErrors[slot.Id] = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Seçili slota oturum açar
		/// </summary>
		public bool Login(Slot slot, string password, bool useCryptoUser)
		{
			try
			{
				//İlk Login
				if (!loginErrors.ContainsKey(slot.Id))
					loginErrors.Add(slot.Id, string.Empty);
				else
					loginErrors[slot.Id] = string.Empty;

				// An earlier session is logged out and closed first.
				if (hSession != 0)
					Logout();
				slotId = slot.Id;
				hSession = capi.OpenSession(slot.Id, false);
				// The bool argument is not read; picking this overload is what selects the crypto
				// officer user.
				capi.Login(hSession, CKU.CRYPTO_OFFICER, password);
				slot.Certificates = getCerts(slot.Id);
			}
			catch (PinLockedException)
			{
				throw;
			}
			catch (Exception ex)
			{
				loginErrors[slot.Id] = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Seçili slota oturum açar
		/// </summary>
		public bool Login(Slot slot, string password, bool useCryptoUser, bool isLunaV6)
		{
			try
			{
				//İlk Login
				if (!loginErrors.ContainsKey(slot.Id))
					loginErrors.Add(slot.Id, string.Empty);
				else
					loginErrors[slot.Id] = string.Empty;

				// An earlier session is logged out and closed first.
				if (hSession != 0)
					Logout();
				slotId = slot.Id;
				hSession = capi.OpenSession(slot.Id, false);
				// Neither bool argument is read; this overload logs in as CKU.CRYPTO_USER.
				capi.Login(hSession, CKU.CRYPTO_USER, password);
				slot.Certificates = getCerts(slot.Id);
			}
			catch (PinLockedException)
			{
				throw;
			}
			catch (Exception ex)
			{
				loginErrors[slot.Id] = ex.Message;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Slot ID'ye göre son aşılan oturum hatasını döner
		/// </summary>
		/// <returns>Eğer hata yoksa boş metin döner</returns>
		public string GetLoginError(uint slotId)
		{
			if (loginErrors.ContainsKey(slotId))
				return loginErrors[slotId];

			return string.Empty;
		}
		/// <summary>
		/// Aktif oturumu kapatır
		/// </summary>
		public void Logout()
		{
			try
			{
				// Errors from logout or close are ignored, so the two fields below are always
				// cleared.
				capi.Logout(hSession);
				capi.CloseSession(hSession);
			}
			catch { }
			hSession = 0;
			slotId = 0;
		}

		/// <summary>
		/// TcKimlikNo numarasına göre sertifika arar
		/// </summary>
		public Slot[] FindCertificatesByTcNo(string TcKimlikNo)
		{
			// Returns new Slot copies that hold only certificates whose subject serial number
			// equals the value. Slots with no match are left out, so an empty array means nothing
			// matched.
			List<Slot> oldSlotList = new List<Slot>(Slots);
			List<Slot> newSlotList = new List<Slot>();
			foreach (Slot slot in oldSlotList)
			{
				Slot newSlot = new Slot(slot.Id, slot.Description);
				foreach (CertificateInfo certInfo in slot.Certificates)
				{
					if (certInfo.GetSubjectName(NameType.SERIALNUMBER) == TcKimlikNo)
						newSlot.Certificates.Add(certInfo);
				}

				if (newSlot.Certificates.Count > 0)
					newSlotList.Add(newSlot);
			}

			return newSlotList.ToArray();
		}
		/// <summary>
		/// Ortak isme göre sertifika arar
		/// </summary>
		public Slot[] FindCertificatesByCommonName(string commonName)
		{
			// Filters the same way as FindCertificatesByTcNo, but on the subject common name.
			List<Slot> oldSlotList = new List<Slot>(Slots);
			List<Slot> newSlotList = new List<Slot>();
			foreach (Slot slot in oldSlotList)
			{
				Slot newSlot = new Slot(slot.Id, slot.Description);
				foreach (CertificateInfo certInfo in slot.Certificates)
				{
					if (certInfo.GetSubjectName(NameType.COMMON_NAME) == commonName)
						newSlot.Certificates.Add(certInfo);
				}

				if (newSlot.Certificates.Count > 0)
					newSlotList.Add(newSlot);
			}

			return newSlotList.ToArray();
		}
		/// <summary>
		/// Slotların sertifikalarında imza sertifikası şartını arar
		/// </summary>
		public Slot GetSlotForSign()
		{
			// Exactly one slot must be present: both zero slots and more than one throw.
			Slot[] slots = Slots;
			if (slots.Length < 1)
				throw new Exception("Dolu slot bulunamadı");

			if (slots.Length > 1)
				throw new Exception("Birden fazla slot bulundu");

			return slots[0];
		}
		/// <summary>
		/// Imza sertifikalarını döner
		/// </summary>
		public Slot[] GetCertificatesForSign()
		{
			return Slots;
		}
		/// <summary>
		/// HSM donanımı bilgilerini döner
		/// </summary>
		public DeviceInfo DeviceInfo
		{
			get
			{
				DeviceInfo di = new DeviceInfo();
				CkInfo info = capi.GetInfo();
				// Versions are shown as major.minor, so 2 and 40 give "2.40". The values are
				// fetched from the module again on every access.
				di.Version = info.cryptokiVersion.major + "." + info.cryptokiVersion.minor;
				di.LibraryVersion = info.libraryVersion.major + "." + info.libraryVersion.minor;
				di.LibraryDescription = Encoding.UTF8.GetString(info.libraryDescription).Trim();
				di.ManufacturerID = Encoding.UTF8.GetString(info.manufacturerID).Trim();
				return di;
			}
		}
		/// <summary>
		/// Reuses the current session while the module still accepts its handle. Otherwise it opens
		/// a new one on slotID without logging in and without updating slotId.
		/// </summary>
		internal uint OpenSession(uint slotID)
		{
			if (!this.HasSession())
				this.hSession = this.capi.OpenSession(slotID, false);

			return this.hSession;
		}
		/// <summary>
		/// Clears only hSession; slotId keeps its last value.
		/// </summary>
		internal void CloseSession()
		{
			this.capi.CloseSession(this.hSession);
			this.hSession = 0;
		}
		/// <summary>
		/// Any exception from GetSessionInfo counts as having no session.
		/// </summary>
		public bool HasSession()
		{
			try
			{
				this.capi.GetSessionInfo(this.hSession);
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// HSM donanımı ile haberleşmeyi sağlayan sınıfı döner
		/// </summary>
		public Capi Capi { get { return this.capi; } }

		/// <summary>
		/// Oturum nesne ID'sini döner
		/// </summary>
		public uint HSession { get { return hSession; } }

		#endregion Public Methods

		#region IDisposable Members

		/// <summary>
		/// Only the module wrapper is disposed; an open session is not logged out here.
		/// </summary>
		public void Dispose()
		{
			this.capi.Dispose();
		}

		#endregion IDisposable Members
	}
}
