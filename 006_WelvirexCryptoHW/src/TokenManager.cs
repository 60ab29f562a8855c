/*
 * Runs token administration through the PKCS#11 interface of a Device: initializing a token,
 * setting the user PIN with the SO PIN, and changing the user or SO PIN. Each of these opens its
 * own session on the slot and closes it, separate from the device's own session, and reports
 * failure through a Result carrying the exception text rather than throwing. GetSerialNumber
 * instead works on a session the caller supplies and lets exceptions through.
 */
using SeltaTo;
using SeltaTo.DataTypes;
using SeltaTo.Flags;
using ZalneRio;
using System;
using System.Text;

namespace Welvirex.CryptoHW
{
    public class TokenManager
    {
        Device device;
        public TokenManager(Device device)
        {
            this.device = device;
        }

        public Result InitializeToken(Slot slot, string puk, string newPin)
        {
            Result rt = new Result(this, ResultCode.OK);
            try
            {
                // The puk string serves as the SO PIN here, and the token gets a fresh label made
                // of "Label:" and a GUID.
                device.capi.InitToken(slot.Id, puk, "Label:" + Guid.NewGuid().ToString());
                UInt32 hSession = device.capi.OpenSession(slot.Id, false);
                // Logging in as SO is required before InitPIN can set the normal user's PIN.
                device.capi.Login(hSession, CKU.SO, puk);
                device.capi.InitPIN(hSession, newPin);
                device.capi.Logout(hSession);
                device.capi.CloseSession(hSession);
                return rt;
            }
            catch (Exception err)
            {
                return rt.ReturnFailed(err.ToString() + ":" + err.Message);
            }
        }

        public Result InitializePin(Slot slot, string puk, string newPin)
        {
            return InitializePin(slot.Id, puk, newPin);
        }
        public Result InitializePin(uint slotId, string puk, string newPin)
        {
            Result rt = new Result(this, ResultCode.OK);
            try
            {
                UInt32 hSession = device.capi.OpenSession(slotId, false);
                device.capi.Login(hSession, CKU.SO, puk);
                device.capi.InitPIN(hSession, newPin);
                device.capi.Logout(hSession);
                device.capi.CloseSession(hSession);
                return rt;
            }
            catch (Exception err)
            {
                return rt.ReturnFailed(err.ToString() + ":" + err.Message);
            }
        }

        public Result SetPin(Slot slot, string oldPin, string newPin)
        {
            return SetPin(slot.Id, oldPin, newPin);
        }
        public Result SetPin(uint slotId, string oldPin, string newPin)
        {
            Result rt = new Result(this, ResultCode.OK);
            try
            {
                UInt32 hSession = device.capi.OpenSession(slotId, false);
                // No login happens first; in a session that is not logged in, PKCS#11 C_SetPIN
                // changes the normal user's PIN.
                device.capi.SetPIN(hSession, oldPin, newPin);
                device.capi.CloseSession(hSession);
                return rt;
            }
            catch (Exception err)
            {
                return rt.ReturnFailed(err.ToString() + ":" + err.Message);
            }
        }

        public Result SetPuk(Slot slot, string oldPuk, string newPuk)
        {
            Result rt = new Result(this, ResultCode.OK);
            try
            {
                UInt32 hSession = device.capi.OpenSession(slot.Id, false);
                // Logging in as SO makes the following SetPIN change the SO PIN instead of the
                // user's.
                device.capi.Login(hSession, CKU.SO, oldPuk);
                device.capi.SetPIN(hSession, oldPuk, newPuk);
                device.capi.CloseSession(hSession);
                return rt;
            }
            catch (Exception err)
            {
                return rt.ReturnFailed(err.ToString() + ":" + err.Message);
            }
        }

        public string GetSerialNumber(uint hSession)
        {
            try
            {
                TokenInfo token = device.capi.GetTokenInfo(device.capi.GetSessionInfo(hSession).slotID);
                // PKCS#11 pads the 16-byte serial number with blanks, and the string keeps that
                // padding.
                return Encoding.UTF8.GetString(token.serialNumber);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
