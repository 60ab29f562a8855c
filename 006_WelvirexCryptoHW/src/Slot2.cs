/*
 * Represents one slot of a Device2 and the user session opened on it. Login opens a session and
 * logs the user in, while Logout and Dispose log out and close it; a non-zero hSession marks an
 * open session. Certificates reads the slot's certificate objects through that session the first
 * time they are asked for and then keeps them.
 */
using ZalneRio;
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;

namespace Welvirex.CryptoHW
{
    public class Slot2 : IDisposable
    {
        /// <summary>
        /// Slot'u barındıran cihaz
        /// </summary>
        public Device2 Device { get; private set; }

        /// <summary>
        /// Slot Id değeri
        /// </summary>
        public uint Id { get; private set; }

        /// <summary>
        /// Slot açıklaması
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Sertifikalar
        /// </summary>
        public CertificateInfo[] Certificates
        {
            get
            {
                if (this.certificates == null)
                {
                    loadCertificates();
                }

                return this.certificates;
            }
        }

        /// <summary>
        /// Stays null until a load succeeds; once set it is never reloaded, even after logging out
        /// or in again.
        /// </summary>
        CertificateInfo[] certificates;
        /// <summary>
        /// Zero means no session is open; Logout resets it to zero.
        /// </summary>
        UInt32 hSession;


        internal Slot2(Device2 device, uint id, string description)
        {
            this.Device = device;
            this.Id = id;
            this.Description = description;
        }

        /// <summary>
        /// Slota kaydolma
        /// </summary>
        /// <param name="pin">Cihaz için belirlenmiş pin code</param>
        /// <returns>LoginResult. sonucuda dönen mesaj var ise hata var demektir.</returns>
        public LoginResult Login(string pin)
        {
            // Failures are reported through LoginResult instead of thrown. If the login step fails
            // after the session opened, hSession keeps that session, which the next Login or
            // Dispose closes.
            try
            {
                // An earlier session of this slot is logged out and closed before a new one is
                // opened.
                if (this.hSession != 0)
                {
                    try { this.Logout(); }
                    catch { }
                }
                this.hSession = this.Device.Capi.OpenSession(this.Id, false);
                this.Device.Capi.Login(this.hSession, CKU.USER, pin);
                return new LoginResult();
            }
            catch (Exception err)
            {
                return new LoginResult(err.Message);
            }
        }

        /// <summary>
        /// Slottan çıkma işlemi
        /// </summary>
        public void Logout()
        {
            try
            {
                this.Device.Capi.Logout(hSession);
            }
            catch (SeltaTo.Exceptions.CardusException err)
            {
                // A session whose user is not logged in is still closed; any other token error is
                // rethrown and leaves the session open.
                if (err.ReturnCode != CKR.USER_NOT_LOGGED_IN)
                {
                    throw err;
                }
            }
            this.Device.Capi.CloseSession(hSession);
            this.hSession = 0;
        }

        // Private Methods

        private void loadCertificates()
        {
            List<CertificateInfo> list = new List<CertificateInfo>();

            try
            {
                var capi = this.Device.Capi;

                capi.FindObjectsInit(hSession, new CkAttribute[] { 
                    new CkAttribute(CKA.CLASS, CKO.CERTIFICATE) 
                });
                // A single FindObjects call with a limit of 10, so at most ten certificates are
                // read.
                uint[] hObjects = capi.FindObjects(hSession, 10);
                foreach (uint hObject in hObjects)
                {
                    list.Add(new CertificateInfo(capi.GetValue(hSession, hObject)));
                }
                capi.FindObjectsFinal(hSession);

                this.certificates = list.ToArray();
            }
            catch (Exception err)
            {
                // A failure leaves certificates null, so the next read of Certificates tries
                // again.
                throw new Exception("Sertifika bilgileri alınamadı: " + err.Message);
            }
        }

        // IDisposable Methods
        public void Dispose()
        {
            if (this.hSession != 0)
            {
                this.Logout();
            }
        }
    }
}
