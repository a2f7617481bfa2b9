using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Users;
using ProductKeys;
using Hashing;

namespace LicenseCore
{
    /// <summary>
    /// Ties activation to this computer: its host name and network adapter give the machine
    /// code, from which the activation code shown to a buyer is built.
    /// </summary>
    internal class LicenseValidator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetHostName()
        {
            return Dns.GetHostName();
        }

        /// <summary>
        /// The first working adapter that is not the loopback one; "" when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetMacAddress()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return adapter.GetPhysicalAddress().ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 32 hex digits derived from the host name and the adapter address.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetMachineCode()
        {
            return new HashService().Hash(GetHostName() + "|" + GetMacAddress(), "MD5").ToUpper();
        }

        /// <summary>
        /// The short code shown in the machine-code box, eight characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string BuildActivationCode(string machineCode)
        {
            string hash = new HashService().Hash(machineCode, "SHA1").ToUpper();
            return hash.Substring(0, 4) + hash.Substring(hash.Length - 4, 4);
        }

        /// <summary>
        /// The activation code that a serial carries, as it is compared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ComputeExpectedCode(string data)
        {
            return data.Trim().ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool VerifyActivation(string expectedCode, string machineCode)
        {
            return expectedCode == BuildActivationCode(machineCode);
        }

        /// <summary>
        /// The key stored in the settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string LoadConfigText()
        {
            return Bootstrapper.SharedState.GetString(Application.ProductName, "_Sn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryValidate(string serial, string config)
        {
            return serial == config && new ProductKeyValidator().IsValid(serial);
        }
    }
}
