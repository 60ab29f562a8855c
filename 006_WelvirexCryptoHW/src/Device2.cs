/*
 * A second device wrapper that initializes a PKCS#11 module and exposes its slots as Slot2
 * objects, along with its library details. Both are loaded on first access and cached. Each Slot2
 * holds a reference to this device and is disposed with it, before the module itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SeltaTo;
using SeltaTo.Exceptions;
using SeltaTo.DataTypes;
using SeltaTo.Flags;

namespace Welvirex.CryptoHW
{
	public class Device2 : IDisposable
	{
		private Slot2[] slots;
		internal Capi Capi { get; private set; }
		private DeviceInfo deviceInfo;

		public Device2(string deviceLib, bool forceInitialize)
		{
			this.Capi = new Capi(deviceLib);
			try
			{
				this.Capi.Initialize();
			}
			catch (CryptokiAlreadyInitializedException ex)
			{
				// With forceInitialize, the wrapper is discarded and a new one is initialized, and
				// an error from that second Initialize is not caught. Without it, the
				// already-initialized module is used as it is.
				if (forceInitialize)
				{
					this.Capi.Dispose();
					this.Capi = null;
					GC.Collect();

					this.Capi = new Capi(deviceLib);
					this.Capi.Initialize();
				}
			}
		}
		

		#region Properties

		public Slot2[] Slots
		{
			get
			{
				if (this.slots == null)
					this.loadSlots();

				return this.slots;
			}
		}
		public DeviceInfo DeviceInfo
		{
			get
			{
				if (this.deviceInfo == null)
				{
					this.deviceInfo = new DeviceInfo();
					CkInfo info = this.Capi.GetInfo();
					this.deviceInfo.Version = info.cryptokiVersion.major + "." + info.cryptokiVersion.minor;
					this.deviceInfo.LibraryVersion = info.libraryVersion.major + "." + info.libraryVersion.minor;
					this.deviceInfo.LibraryDescription = Encoding.UTF8.GetString(info.libraryDescription).Trim();
					this.deviceInfo.ManufacturerID = Encoding.UTF8.GetString(info.manufacturerID).Trim();
				}
				return this.deviceInfo;
			}
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Any failure is rethrown as a plain Exception that carries only the original message.
		/// Slots stays null in that case, so the next access tries again.
		/// </summary>
		private void loadSlots()
		{
			try
			{
				List<Slot2> slots = new List<Slot2>();
				foreach (uint slotId in this.Capi.GetSlotList(false))
				{
					SlotInfo info = this.Capi.GetSlotInfo(slotId);
					slots.Add(new Slot2(this, slotId, Encoding.UTF8.GetString(info.slotDescription)));
				}
				this.slots = slots.ToArray();
			}
			catch (Exception ex)
			{
				throw new Exception("Slot bilgileri alınamadı: " + ex.Message);
			}
		}

		#endregion


		#region IDisposable Members

		/// <summary>
		/// Bağlı olan device elimination - Cihazı serbest bırakır
		/// </summary>
		public void Dispose()
		{
			if (this.slots != null)
			{
				foreach (Slot2 slot in this.slots)
					slot.Dispose();
			}

			this.Capi.Dispose();
		}

		#endregion
	}
}
