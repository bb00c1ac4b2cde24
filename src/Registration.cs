/*
 * Checks and stores the product's registration state and, in demo mode, tracks the evaluation
 * period. A 16-character code is mapped through a character table to sixteen 5-bit values, which
 * are packed into 10 bytes. The code is accepted only if its CRC byte matches and three embedded
 * key bytes pass CheckKey; the result sets App.RegistrationType and App.SerialNumber. The code,
 * install date and last run date are each stored with a checksum suffix, scrambled with a keyed
 * stream from RandomNumbers, and kept as files under App.CommonApplicationDataPath, with the
 * registry consulted when a file is absent.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.Security;
using Valsara.Advantage.Enums;

namespace Valsara.Advantage
{

	#region RandomNumbers class
	//variables for the random number generator
	public class RandomNumbers
	{

		/// <summary>
		/// Three linear congruential generators work together: the first two build each output
		/// value, and the third picks which of the 97 shuffle-table slots is returned next. RM1 and
		/// RM2 scale the results into the range 0 to just below 1.
		/// </summary>
		private static System.Double M1 = 259200d;
		private static System.Double IA1 = 7141d;
		private static System.Double IC1  = 54773d;
		private static System.Double RM1 = 1.0d / M1;
		
		private static System.Double M2 = 134456d;
		private static System.Double IA2 = 8121d;
		private static System.Double IC2  = 28411d;
		private static System.Double RM2 = 1/M2;
		
		private static System.Double M3 = 243000d;
		private static System.Double IA3 = 4561d;
		private static System.Double IC3  = 51349d;

		/// <summary>
		/// Generator states persist between calls, so every result depends on all calls made since
		/// the last negative seed.
		/// </summary>
		private int ix1;
		private int ix2;
		private int ix3;
		/// <summary>
		/// Shuffle table of 97 pending outputs, refilled on each reseed.
		/// </summary>
		private System.Double[] r = new System.Double[97];

		public double UniformRandomNumber(int seed)
		{

			int j;

			// intializes the ix's and the r array
			if (seed < 0) 
			{
				// IC1 - seed adds the seed's magnitude. For example, seed -5 starts from (54773 +
				// 5) % 259200 = 54778.
				ix1 = (int) ((IC1 - seed) % M1);
				ix1 = (int) ((IA1 * ix1 + IC1) % M1);
				ix2 = (int) (ix1 % M2);
				ix1 = (int) ((IA1 * ix1 + IC1) % M1);
				ix3 = (int) (ix1 % M3);				
				for (j = 0; j < 97; j++) 
				{
					ix1 = (int) ((IA1 * ix1 + IC1) % M1);
					ix2 = (int) ((IA2 * ix2 + IC2) % M2);
					// Each entry is ix1 plus ix2 as a fraction, divided by M1, so it lies in [0,
					// 1).
					r[j] = ((double) ix1 + (double) ix2 * RM2) * RM1;
				}
			}
					
			return UniformRandomNumber();

		}

		public double UniformRandomNumber()
		{
		
			int j;
			double temp;
		
			ix1= (int) ((IA1 * ix1 + IC1) % M1);
			ix2= (int) ((IA2 * ix2 + IC2) % M2);
			ix3= (int) ((IA3 * ix3 + IC3) % M3);
			// ix3 is below M3, so j runs from 0 to 96. The value stored at j is returned and then
			// replaced with a fresh one.
			j=(int) (97 * ix3 / M3);
		
			temp = r[j];
			r[j] = ((double) (ix1) + (double) (ix2) * RM2) * RM1;

			return temp;
		
		}
	}
	#endregion

	internal class Registration
	{
		/// <summary>
		/// Selects which stored value is read or written; GetRegistryKeyName supplies the name used
		/// for each.
		/// </summary>
		private enum RegistrySetting : int
		{
			RegistrationCode,
			InstallDate,
			LastRunDate
		}

		private RandomNumbers rand;
		/// <summary>
		/// Static fields, set by every constructor call from keyCompareValue, so all instances use
		/// the same passwords.
		/// </summary>
		private static string registryValuePassword;
		private static byte[] registryKeyNamePasswordBytes;

		/// <summary>
		/// Scrambled forms of the names under which each setting is stored; GetRegistryKeyName
		/// recovers the text using registryKeyNamePasswordBytes.
		/// </summary>
		private byte[] registrationCodeKeyNameBytes = new byte[] {96, 116, 22, 123, 115, 26, 104, 2, 77, 38, 3, 36, 116, 84, 104, 15, 87, 41, 69, 6, 81, 62, 13, 46, 86, 26, 105, 96, 9, 72, 3, 82, 75, 101, 2, 106, 32, 7, 63, 78, 3, 107, 28, 69};
		private byte[] installDateKeyNameBytes = new byte[] {96, 116, 22, 123, 115, 26, 104, 11, 25, 38, 2, 120, 112, 5, 109, 15, 81, 126, 16, 6, 81, 62, 93, 40, 6, 26, 49, 52, 91, 72, 3, 84, 16, 97, 5, 60, 118, 80, 53, 72, 87, 57, 28, 69};
		private byte[] lastRunDateKeyNameBytes = new byte[] {96, 116, 22, 123, 115, 26, 104, 91, 76, 36, 9, 126, 36, 15, 105, 15, 1, 43, 18, 82, 81, 62, 11, 122, 86, 26, 48, 54, 15, 75, 3, 6, 65, 101, 2, 56, 38, 87, 53, 76, 81, 107, 17, 69};

		public Registration()
		{
			rand = new RandomNumbers();

			// Both passwords are cut from the decimal digits of keyCompareValue. The value
			// password is six digits from index 3 plus a trailing NUL character; the key-name
			// password is seven digits from index 2, taken as ASCII bytes.
			registryValuePassword = (keyCompareValue.ToString() as String).Substring(3, 6) + "\0";
			registryKeyNamePasswordBytes  = Encoding.ASCII.GetBytes((keyCompareValue.ToString() as String).Substring(2, 7));
		}

		public bool RegisterCode(String registrationCode)
		{
			// The code is saved only after it decodes successfully, so an invalid entry leaves any
			// stored code untouched.
			bool register = DecodeRegistrationKey(registrationCode);
			if(register) SaveRegistryString(RegistrySetting.RegistrationCode, registrationCode);
			return register;
		}

		public Boolean ValidateRegistration()
		{
			// A read failure rejects outright. An empty code has already set Demo and goes on to
			// the evaluation-date check.
			if(!ReadRegistrationCode()) return false;

			if(App.RegistrationType == Valsara.Advantage.Enums.RegistrationType.Demo)
			{
				String installDateStr;
				try{installDateStr = GetRegistryString(RegistrySetting.InstallDate);}
				catch{return false;}

				String lastRunDateStr;
				try{lastRunDateStr = GetRegistryString(RegistrySetting.LastRunDate);}
				catch{return false;}

				// A stored date without the ^ separator counts as missing. If both dates are
				// missing, this is taken as the first run and both are set to now.
				if(installDateStr.Length > 0 && installDateStr.IndexOf("^") < 0) installDateStr = "";
				if(lastRunDateStr.Length > 0 && lastRunDateStr.IndexOf("^") < 0) lastRunDateStr = "";

				if(installDateStr.Length == 0 && lastRunDateStr.Length == 0)
				{
					DateTime now = DateTime.Now;			

					installDateStr = lastRunDateStr =
						now.Year.ToString() + "^" + now.Month.ToString() + "^" + now.Day.ToString() + "^" +
						now.Hour.ToString() + "^" + now.Minute.ToString() + "^" + now.Second.ToString();

					SaveRegistryString(RegistrySetting.InstallDate, installDateStr);
					SaveRegistryString(RegistrySetting.LastRunDate, lastRunDateStr);
				}

				String[] splt = lastRunDateStr.Split('^');
				// A malformed stored date throws instead of returning false, so the exception
				// reaches the caller.
				if(splt.Length != 6) throw new Exception();
				DateTime lastRunDate = new DateTime(Convert.ToInt32(splt[0]), Convert.ToInt32(splt[1]),
					Convert.ToInt32(splt[2]), Convert.ToInt32(splt[3]), Convert.ToInt32(splt[4]), Convert.ToInt32(splt[5]));

				// The last run date only moves forward: if the clock now reads earlier than the
				// stored value, the stored value is kept.
				if(DateTime.Now > lastRunDate)
				{
					lastRunDate = DateTime.Now;
					SaveRegistryString(RegistrySetting.LastRunDate, lastRunDate.Year.ToString() + "^" + lastRunDate.Month.ToString() + "^" + lastRunDate.Day.ToString() + "^" +
						lastRunDate.Hour.ToString() + "^" + lastRunDate.Minute.ToString() + "^" + lastRunDate.Second.ToString());
				}

				splt = installDateStr.Split('^');
				if(splt.Length != 6) throw new Exception();
				DateTime installDate = new DateTime(Convert.ToInt32(splt[0]), Convert.ToInt32(splt[1]),
					Convert.ToInt32(splt[2]), Convert.ToInt32(splt[3]), Convert.ToInt32(splt[4]), Convert.ToInt32(splt[5]));

				// The whole days between install and last run are subtracted from 15. For example,
				// 4 days leaves 11, and 20 days gives -5, which is clamped to 0.
				App.EvaluationDaysRemaining = 15 - (int) (lastRunDate - installDate).Days;
				if(App.EvaluationDaysRemaining < 0) App.EvaluationDaysRemaining = 0;
			}
			return true;
		}

		private bool ReadRegistrationCode()
		{
			String registrationCode;
			try
			{registrationCode = GetRegistryString(RegistrySetting.RegistrationCode);}
			catch{return false;}
			
			//the registration code wasn't found, so run in demo mode
			if(registrationCode.Length == 0)
			{
				App.RegistrationType = Valsara.Advantage.Enums.RegistrationType.Demo;
				return true;
			}

			// The raw code is stored on App before it is validated.
			App.RegistrationCode = registrationCode;

			//decode the key
			return DecodeRegistrationKey(registrationCode);
		}

		private bool DecodeRegistrationKey(String regCode)
		{
			// Each character becomes one 5-bit value, so 16 characters carry exactly the 80 bits
			// of the 10 decoded bytes.
			if(regCode.Length != 16) return false;
			
			//expand the reg code into 14/16 bytes and unscramble them
			byte[] expandedBytes = RegistrationCodeToExpandedBytes(regCode);
			byte[] bytes = DecodeExpandedBytes(expandedBytes);

			//find the crc
			if(bytes[9] != CRC(ref bytes, 9)) return false;

			//find the key bytes
			int[] keyPos = new int[3];
			// The high and low nibbles of byte 8 and the top three bits of byte 7 give the
			// positions of the three key bytes. For example, byte 8 = 0x25 points at bytes 2 and
			// 5.
			keyPos[0] = ((int) bytes[8] >> 4);
			keyPos[1] = ((int) bytes[8] & 0xF);
			keyPos[2] = ((int) bytes[7] >> 5);
			byte[] keyBytes = new byte[3];
			for(int k = 0; k < keyBytes.Length; k++) keyBytes[k] = bytes[keyPos[k]];

			if(!CheckKey(keyBytes)) return false;
			
			//demo or full version
			int status = (int) bytes[7] & 0x1F;
			// Only status 1 in the low five bits of byte 7 marks a registered copy; every other
			// value means demo.
			if(status == 1) App.RegistrationType = Valsara.Advantage.Enums.RegistrationType.Registered;
			else App.RegistrationType = Valsara.Advantage.Enums.RegistrationType.Demo;
				
			//serial number
			String serialNumberStr = "";
			// Bytes 0 to 6 that are not key bytes supply the serial number, with each nibble
			// appended as its decimal value. For example, byte 0x4C adds "4" and then "12".
			for(int i = 0; i < 7; i++)
			{
				if(i != keyPos[0] && i != keyPos[1] && i != keyPos[2])
				{
					serialNumberStr += ((byte) (bytes[i] >> 4)).ToString();
					serialNumberStr += ((byte) (bytes[i] & 0xF)).ToString();
				}
			}

			App.SerialNumber = Convert.ToInt32(serialNumberStr);

			return true;
		}

		/// <summary>
		/// The decoded name loses its first seven characters and its last character, and the rest
		/// is used as a file name under CommonApplicationDataPath.
		/// </summary>
		private void SaveRegistryString(RegistrySetting setting, String val)
		{
			String keyName = GetRegistryKeyName(setting);
			keyName = keyName.Remove(0, 7);
			keyName = keyName.Remove(keyName.Length - 1, 1);

			keyName = App.CommonApplicationDataPath + "\\" + keyName;
			if (File.Exists(keyName))
			{
				File.Delete(keyName);
			}

			StreamWriter sw= new StreamWriter(keyName);

			// The value is followed by ~ and the sum of its character codes before scrambling; for
			// example, "abc" becomes "abc~294". GetRegistryString checks this sum when reading.
			val = val + "~" + this.CheckSum(val).ToString();
			val = this.Scramble(val, registryValuePassword);
			sw.Write(val);
			sw.Close();

			//Now add the permissions
			SecurityDescriptor sd;
			Dacl dl;
			// Grants the Users group full access to the file. Any failure here is ignored, and the
			// value stays written.
			try
			{
				sd = SecurityDescriptor.GetFileSecurity(keyName, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
				dl = sd.Dacl;

				AceAccessAllowed ace = new AceAccessAllowed(new Sid("Users"),
					(AccessType) AccessType.GENERIC_ALL);
				dl.AddAce(ace);
				sd.SetDacl(dl);

				sd.SetFileSecurity(keyName, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);		
			}
			catch
			{}
		}
		private String GetRegistryString(RegistrySetting setting)
		{
			String keyName = GetRegistryKeyName(setting);
			keyName = keyName.Remove(0, 7);
			keyName = keyName.Remove(keyName.Length - 1, 1);

			keyName = App.CommonApplicationDataPath + "\\" + keyName;
			// A file takes precedence over the registry. Its contents must unscramble to text
			// containing ~ with a matching sum; otherwise an exception reaches the caller.
			if(File.Exists(keyName))
			{
				StreamReader r = new StreamReader(keyName);
				String res = r.ReadToEnd();
				r.Close();

				res = this.Scramble(res, registryValuePassword);
				if(res.IndexOf("~") < 0) throw new Exception();
				String[] splt = res.Split('~');
				if(Convert.ToInt32(splt[1]) == this.CheckSum(splt[0])) return splt[0];
					else throw new Exception();
			}
			else
			{
				// With no file, the full decoded name is used as a subkey under HKEY_CLASSES_ROOT.
				// CreateSubKey creates the subkey if it is absent, and a subkey with no values
				// yields an empty string.
				try
				{
					String subkey = GetRegistryKeyName(setting);
					RegistryKey rk = Registry.ClassesRoot.CreateSubKey(subkey);

					if(rk.ValueCount == 0)
					{
						rk.Close();
						return "";
					}
					else
					{
						String str = (String) rk.GetValue("Default");
        				
						str = this.Scramble(str, registryValuePassword);
						if(str.IndexOf("~") < 0)
						{
							rk.Close();
							throw new Exception();
						}
						String[] split = str.Split('~');
						// A valid registry value is copied into a file, so later reads take the
						// file branch.
						if(Convert.ToInt32(split[1]) == this.CheckSum(split[0]))
						{
							rk.Close();
							SaveRegistryString(setting, split[0]);
							return split[0];
						}
						rk.Close();
						throw new Exception();
					}
				}
				catch
				{}
			}
			// Every failure in the registry branch, including the exceptions thrown inside it, is
			// swallowed and ends here as an empty string.
			return "";
		}

		private String GetRegistryKeyName(RegistrySetting setting)
		{
			byte[] res;
			// The LastRunDate name is also used for any setting not listed in the cases above.
			switch(setting)
			{
				case RegistrySetting.RegistrationCode:
					res = Scramble(registrationCodeKeyNameBytes, registryKeyNamePasswordBytes);
					break;
				case RegistrySetting.InstallDate:
					res = Scramble(installDateKeyNameBytes, registryKeyNamePasswordBytes);
					break;
				default:
					res = Scramble(lastRunDateKeyNameBytes, registryKeyNamePasswordBytes);
					break;
			}
			return Encoding.ASCII.GetString(res, 0, res.Length); 
		}

		/// <summary>
		/// Splits 10 bytes into sixteen 5-bit values, laid out exactly as DecodeExpandedBytes reads
		/// them back. For example, entry 8 is the top five bits of byte 0, and entry 2 holds that
		/// byte's low three bits followed by the top two bits of byte 1.
		/// </summary>
		private byte[] EncodeExpandedBytes(byte[] bytes)
		{
			byte[] encodedBytes = new byte[16];

			encodedBytes[0] = (byte) (((bytes[5] & 0x07) << 2) | (bytes[6] >> 6));
			encodedBytes[1] = (byte) (((bytes[2] & 0x0F) << 1) | (bytes[3] >> 7));
			encodedBytes[2] = (byte) (((bytes[0] & 0x07) << 2) | (bytes[1] >> 6));
			encodedBytes[3] = (byte) ((bytes[3] >> 2) & 0x1F);
			encodedBytes[4] = (byte) (((bytes[1] & 0x01) << 4) | (bytes[2] >> 4));
			encodedBytes[5] = (byte) (((bytes[8] & 0x03) << 3) | (bytes[9] >> 5));
			encodedBytes[6] = (byte) (bytes[5] >> 3);
			encodedBytes[7] = (byte) (((bytes[6] & 0x01) << 4) | (bytes[7] >> 4));
			encodedBytes[8] = (byte) (bytes[0] >> 3);
			encodedBytes[9] = (byte) ((bytes[6] >> 1) & 0x1F);
			encodedBytes[10] = (byte) (((bytes[3] & 0x03) << 3) | (bytes[4] >> 5));
			encodedBytes[11] = (byte) (bytes[9] & 0x1F);
			encodedBytes[12] = (byte) (((bytes[7] & 0x0F) << 1) | (bytes[8] >> 7));
			encodedBytes[13] = (byte) ((bytes[1] >> 1) & 0x1F);
			encodedBytes[14] = (byte) (bytes[4] & 0x1F);
			encodedBytes[15] = (byte) ((bytes[8] >> 2) & 0x1F);

			return encodedBytes;
		}
		private byte[] DecodeExpandedBytes(byte[] bytes)
		{
			byte[] decodedBytes = new byte[10];
			int calc;

			// The shifts leave bits above bit 7. The loop subtracts 256 until the value fits,
			// which keeps only the low byte, the same as masking with 0xFF for these non-negative
			// values.
			calc = (bytes[8] << 3) |
				(bytes[2] >> 2);
			while(calc > 255) calc -= 256;
			decodedBytes[0] = (byte) calc;

			calc = (bytes[2] << 6) |
				(bytes[13] << 1) |
				(bytes[4] >> 4);
			while(calc > 255) calc -= 256;
			decodedBytes[1] = (byte) calc;

			calc = (bytes[4] << 4) |
				(bytes[1] >> 1);
			while(calc > 255) calc -= 256;
			decodedBytes[2] = (byte) calc;

			calc = (bytes[1] << 7) |
				(bytes[3] << 2) |
				(bytes[10] >> 3);
			while(calc > 255) calc -= 256;
			decodedBytes[3] = (byte) calc;

			calc = (bytes[10] << 5) |
				(bytes[14]);
			while(calc > 255) calc -= 256;
			decodedBytes[4] = (byte) calc;

			calc = (bytes[6] << 3) |
				(bytes[0] >> 2);
			while(calc > 255) calc -= 256;
			decodedBytes[5] = (byte) calc;

			calc = (bytes[0] << 6) |
				(bytes[9] << 1) |
				(bytes[7] >> 4);
			while(calc > 255) calc -= 256;
			decodedBytes[6] = (byte) calc;

			calc = (bytes[7] << 4) |
				(bytes[12] >> 1);
			while(calc > 255) calc -= 256;
			decodedBytes[7] = (byte) calc;

			calc = (bytes[12] << 7) |
				(bytes[15] << 2) |
				(bytes[5] >> 3);
			while(calc > 255) calc -= 256;
			decodedBytes[8] = (byte) calc;

			calc = (bytes[5] << 5) |
				(bytes[11]);
			while(calc > 255) calc -= 256;
			decodedBytes[9] = (byte) calc;

			return decodedBytes;
		}

		private bool CheckKey(byte[] keyBytes)
		{
			// Reseeds the generator from the negated product of the key bytes' CRC and sum. The
			// first output, scaled by int.MaxValue and floored, must equal the fixed constant.
			// This also resets the shared generator state.
			int repeatingDecimal = (int)
				Math.Floor(rand.UniformRandomNumber (-CRC(ref keyBytes, keyBytes.Length) * CheckSum(keyBytes)) * int.MaxValue);
			
			return repeatingDecimal == 1650399221;
		}

		private static int keyCompareValue = 350766493;		
		public string ExpandedBytesToRegistrationCode(byte[] expandedBytes)
		{

			// Each 5-bit value from 0 to 31 indexes this table of ASCII codes. The input array is
			// overwritten in place.
			byte[] encodingTable = new byte[]{78, 88, 67, 84, 54, 75, 50, 53, 65, 56, 81, 83, 66, 87, 89, 52, 
												 55, 82, 68, 71, 57, 85, 90, 51, 69, 77, 86, 49, 72, 70, 74, 80};
			for(int i = 0; i < expandedBytes.Length; i++) expandedBytes[i] = encodingTable[expandedBytes[i]];

			return Encoding.ASCII.GetString(expandedBytes, 0, expandedBytes.Length);
		}
		private byte[] RegistrationCodeToExpandedBytes(String registrationCode)
		{
			// Indexed by each character's ASCII code, so it reverses encodingTable only for
			// characters that table produces.
			byte[] decodingTable = new byte[]{26,  3, 32, 83, 14, 104, 67, 45, 110, 41, 64,  3, 93,  3, 11, 32, 41, 73, 79, 50, 
				43, 86, 107, 61, 47, 23, 80, 69, 118, 25, 36, 65, 94, 47, 128, 100, 76, 116, 73, 16, 106, 93, 106, 102, 90, 
				113, 39, 29, 79, 27, 6, 23, 15, 7, 4, 16, 9, 20, 36, 38, 125, 27, 116, 96, 2, 8, 12, 2, 18, 24, 29, 19, 28, 86, 
				30, 5, 80, 25, 0, 58, 31, 10, 17, 11, 3, 21, 26, 13, 1, 14, 22, 112, 72, 114, 28, 27, 50, 16, 90, 2, 117, 10, 53, 
				72, 122, 79, 98, 80, 66, 110, 59, 46, 19, 118, 103, 114, 70, 58, 0, 93, 21, 30, 26, 40, 87, 102, 44, 22};
			byte[] bytes = Encoding.ASCII.GetBytes(registrationCode);
			
			for(int i = 0; i < bytes.Length; i++) bytes[i] = decodingTable[bytes[i]];

			return bytes;
		}

		private byte CRC(ref byte[] dataBytes, int length)
		{
			int dataBits;
			int shift;
			int crc = 0;
			// Each byte is XORed into the running value, which is then shifted left eight times,
			// XORing in 33 whenever the top bit was set. Masking with 0x7f before each shift keeps
			// the value within eight bits. For example, a single byte 1 reaches 128 after seven
			// shifts, and the eighth shift gives 33.
			for(int k = 0; k < length; k++)
			{
				dataBits = (int) (crc ^ dataBytes[k]);
				for (shift = 1; shift <= 8; shift++)
				{
					if((dataBits & 0x80) != 0)
					{
						dataBits &= 0x7f;
						dataBits <<= 1;
						dataBits ^= 33;
					}
					else
					{
						dataBits &= 0x7f;
						dataBits <<= 1;
					}
				}
				crc = (int) dataBits;
			}
			return (byte) crc;
		}

		private String Scramble(String str, String key)
		{
			// Strings pass through ASCII encoding, so characters outside ASCII do not round-trip.
			byte[] strBytes = Encoding.ASCII.GetBytes(str);
			byte[] keyBytes = Encoding.ASCII.GetBytes(key);
			byte[] res = Scramble(strBytes, keyBytes);
			return Encoding.ASCII.GetString(res, 0, res.Length); 
		}

		private byte[] Scramble(byte[] dataBytes, byte[] key)
		{
			int r;
			int keyCounter = 0, counterType = 0;
			byte[] res = new byte[dataBytes.Length];
			dataBytes.CopyTo(res, 0);
      // Reseeding from the key's negated sum makes the stream depend only on the key. Scrambling
      // the output again with the same key therefore restores any input that has no zero bytes,
      // and saving and reading both rely on this.
      System.Double dummy = rand.UniformRandomNumber(CheckSum(key) * -1);
			for(int i = 0; i < res.Length; i++)
			{
				// The three cases rotate byte by byte: a random fraction times the current key
				// byte plus one, then the key byte plus one, then a random value from 0 to 127.
				// Only the first two cases advance through the key, wrapping at its end.
				switch(counterType)
				{
					case 0:
						r = (int) (rand.UniformRandomNumber() * key[keyCounter] + 1);
						keyCounter = (keyCounter == key.Length - 1)?0:keyCounter + 1;
						break;
					case 1:
						r = key[keyCounter] + 1;
						keyCounter = (keyCounter == key.Length - 1)?0:keyCounter + 1;
						break;
					default:
						r = (int) (rand.UniformRandomNumber() * 128);
						break;
				}
				// A byte equal to its stream value is left unchanged instead of being XORed to
				// zero.
				if(res[i] != r) res[i] = (byte) (res[i] ^ r);

				counterType = (counterType == 2)?0:counterType + 1;

			}
			return res;
		}

		/// <summary>
		/// Adds the ASCII code of each character; for example, "ab" gives 97 + 98 = 195.
		/// </summary>
		private int CheckSum(String str)
		{
			int res = 0;
			byte[] bytes;
			for(int i = 0; i < str.Length; i++)
			{
				bytes = Encoding.ASCII.GetBytes(str.Substring(i, 1));
				res += bytes[0];
			}
			return res;
		}
		/// <summary>
		/// The same sum over raw bytes, used by CheckKey and Scramble to build their seeds.
		/// </summary>
		private int CheckSum(byte[] str)
		{
			int res = 0;
			for(int i = 0; i < str.Length; i++)
			{
				res += str[i];
			}
			return res;
		}
	}
}
