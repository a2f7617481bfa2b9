/*
 * Splits a hyphen-separated product key into ten named string parts in the constructor and exposes
 * each through read-only accessors.
 */
namespace ProductKeys
{
	public class ProductKey
	{
		private string rawKey = "";
		private string productCode = "";
		private string edition = "";
		private string version = "";
		private string region = "";
		private string channel = "";
		private string language = "";
		private string customerId = "";
		private string serialNumber = "";
		private string signature = "";
		private string checksum = "";

		public ProductKey(string s)
		{
			rawKey = s.Trim();
			// Splits the untrimmed input, so surrounding whitespace stays on the first and last
			// parts; adjacent hyphens give empty segments that still count toward ten.
			string[] array = s.Split("-".ToCharArray());
			// Any other segment count leaves every part empty while rawKey still holds the trimmed
			// input.
			if (array.Length != 10)
			{
				return;
			}
			productCode = array[0];
			edition = array[1];
			version = array[2];
			region = array[3];
			channel = array[4];
			language = array[5];
			customerId = array[6];
			serialNumber = array[7];
			signature = array[8];
			checksum = array[9];
		}

		public string GetRawKey()
		{
			return rawKey;
		}

		public string ProductCode
		{
			get
			{
				return productCode;
			}
		}

		public string GetEdition()
		{
			return edition;
		}

		public string GetVersion()
		{
			return version;
		}

		public string GetRegion()
		{
			return region;
		}

		public string GetChannel()
		{
			return channel;
		}

		public string GetLanguage()
		{
			return language;
		}

		public string GetCustomerId()
		{
			return customerId;
		}

		public string GetSerialNumber()
		{
			return serialNumber;
		}

		public string GetSignature()
		{
			return signature;
		}

		public string GetChecksum()
		{
			return checksum;
		}
	}
}
