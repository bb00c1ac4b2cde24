// Stand-in for the Microsoft.Win32.Security library that Registration.SaveRegistryString uses to
// give the "Users" group access to its files. This machine has no Windows ACLs: the stand-in
// records the access entries it is given and changes nothing on disk.
using System.Collections.Generic;

namespace Microsoft.Win32.Security
{
	public enum SECURITY_INFORMATION
	{
		DACL_SECURITY_INFORMATION = 4
	}

	public enum AccessType : uint
	{
		GENERIC_ALL = 0x10000000
	}

	public class Sid
	{
		public readonly string AccountName;

		public Sid(string accountName)
		{
			AccountName = accountName;
		}
	}

	public class AceAccessAllowed
	{
		public readonly Sid Sid;
		public readonly AccessType AccessType;

		public AceAccessAllowed(Sid sid, AccessType accessType)
		{
			Sid = sid;
			AccessType = accessType;
		}
	}

	public class Dacl
	{
		public readonly List<AceAccessAllowed> Aces = new List<AceAccessAllowed>();

		public void AddAce(AceAccessAllowed ace)
		{
			Aces.Add(ace);
		}
	}

	public class SecurityDescriptor
	{
		public Dacl Dacl = new Dacl();

		public static SecurityDescriptor GetFileSecurity(string fileName, SECURITY_INFORMATION information)
		{
			return new SecurityDescriptor();
		}

		public void SetDacl(Dacl dacl)
		{
			Dacl = dacl;
		}

		/// <summary>Writes nothing: there are no file ACLs here.</summary>
		public void SetFileSecurity(string fileName, SECURITY_INFORMATION information)
		{
		}
	}
}
