using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


/// <summary>
/// Holds the game version number. Expose as arbitrary major, minor, and bugfix levels.
/// Major levels are in the 1 millions
/// </summary>
public class PTVersionNumber
{
	/// <summary>
	/// Major version, i.e. 1.2.3.0 the 1.
	/// </summary>
	public int major = 0;
	
	/// <summary>
	/// Minor version, i.e. 1.2.3.0 the 2.
	/// </summary>
	public int minor = 0;
	
	/// <summary>
	/// Bugfix version, i.e. 1.2.3.0 the 3.
	/// </summary>
	public int bugfix = 0;
	
	/// <summary>
	/// Other version, i.e. 1.2.3.0 the 0.
	/// </summary>
	public int other = 0;

	/// <summary>
	///  This version is a debug development build
	/// </summary>
	public bool dev = false;

	public PTVersionNumber() { }
	public PTVersionNumber(int major, int minor, int bugfix, int other, bool dev = false)
	{
		this.major = major; this.minor = minor; this.bugfix = bugfix; this.other = other; this.dev = dev;
	}
	
	public override string ToString()
	{
		return major + "." + minor + "." + bugfix + "." + other;
	}
	
	
	/// <summary>
	/// Converts version number to an integer. Final range is between 0 and 10,000,000
	/// </summary>
	/// <returns>The int.</returns>
	public int ToInt()
	{
		return (major*1000000) + (minor*10000) + (bugfix*100) + (other);
	}

	public bool IsDevBuild()
	{
		return this.dev;
	}

	public static PTVersionNumber ConvertFromString(string VersionString)
	{
		PTVersionNumber vn = new PTVersionNumber();
		VersionString = VersionString.ToLower();
		if (VersionString.Contains("dev"))
		{
			vn.dev = true;
		}
		VersionString = System.Text.RegularExpressions.Regex.Replace(VersionString, "[^.0-9]", "");
		VersionString = VersionString.Trim(' ', '*', '.');

		string[] sNumber = VersionString.Split(char.Parse("."));
		List<string> sNumbers = new List<string>(sNumber);

		if (sNumbers != null && sNumbers.Count > 0)
		{
			bool bFoundFirstNonZero = false;
			// A leading "0" segment is dropped, so "0.1.2" parses as 1.2.0.0.
			for (int i = 0; i < sNumbers.Count; i++)
			{
				if (bFoundFirstNonZero == false)
				{
					if (sNumbers[i] == "0")
					{
						sNumbers.RemoveAt(0);
					}
					else
					{
						bFoundFirstNonZero = true;
					}
				}
			}
			// A single segment leaves every part at zero, so "5" parses as 0.0.0.0.
			if (sNumbers.Count == 2)
			{
				vn.major = strToInt(sNumbers[0]);
				vn.minor = strToInt(sNumbers[1]);
			}
			if (sNumbers.Count >= 3)
			{
				vn.major = strToInt(sNumbers[0]);
				vn.minor = strToInt(sNumbers[1]);
				vn.bugfix = strToInt(sNumbers[2]);
			}
			if (sNumbers.Count > 3)
			{
				vn.other = strToInt(sNumbers[3]);
			}
		}

		return vn;
	}

	/// <summary>
	/// Empty, non-numeric or out-of-range text gives 0, so "1..2" has a zero minor.
	/// </summary>
	private static int strToInt(string value)
	{
		int iRetVal = 0;
		int.TryParse(value, out iRetVal);

		return iRetVal;
	}

	/// <summary>
	/// The dev flag is ignored. Two nulls are equal; one null is not equal to anything.
	/// </summary>
	public static bool operator ==(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		if (ReferenceEquals(vn1, vn2))
		{
			return true;
		}
		if (ReferenceEquals(vn1, null) || ReferenceEquals(vn2, null))
		{
			return false;
		}
		bool b = false;
		if (vn1.major == vn2.major && vn1.minor == vn2.minor && vn1.bugfix == vn2.bugfix && vn1.other == vn2.other)
		{
			b = true;
		}
		return b;
	}

	public static bool operator !=(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		if (ReferenceEquals(vn1, vn2))
		{
			return false;
		}
		if (ReferenceEquals(vn1, null) || ReferenceEquals(vn2, null))
		{
			return true;
		}
		bool b = false;
		if (vn1.major != vn2.major || vn1.minor != vn2.minor || vn1.bugfix != vn2.bugfix || vn1.other != vn2.other)
		{
			b = true;
		}
		return b;
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as PTVersionNumber);
	}

	public bool Equals(PTVersionNumber obj)
	{
		// The null checks go through the overloaded operators, so a null obj gives false.
		return ((obj != null) && ((PTVersionNumber)this != null)) ? (this == obj) : false;
	}

	/// <summary>
	/// Compares major, minor, bugfix and other in that order. Both operands must be non-null. Equal
	/// versions give false here and in &gt;.
	/// </summary>
	public static bool operator <(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		if (CheckValue(vn1.major, vn2.major) == -1)
		{
			return true;
		}
		else if (CheckValue(vn1.major, vn2.major) == 0)
		{
			if (CheckValue(vn1.minor, vn2.minor) == -1)
			{
				return true;
			}
			else
			{
				if (CheckValue(vn1.minor, vn2.minor) == 0)
				{
					if (CheckValue(vn1.bugfix, vn2.bugfix) == -1)
					{
						return true;
					}
					else
					{
						if (CheckValue(vn1.bugfix, vn2.bugfix) == 0)
						{
							if (CheckValue(vn1.other, vn2.other) == -1)
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
			}
		}
		return false;
	}

	public static bool operator >(PTVersionNumber vn1, PTVersionNumber vn2)
	{
		if (CheckValue(vn1.major, vn2.major) == 1)
		{
			return true;
		}
		else if (CheckValue(vn1.major, vn2.major) == 0)
		{
			if (CheckValue(vn1.minor, vn2.minor) == 1)
			{
				return true;
			}
			else
			{
				if (CheckValue(vn1.minor, vn2.minor) == 0)
				{
					if (CheckValue(vn1.bugfix, vn2.bugfix) == 1)
					{
						return true;
					}
					else
					{
						if (CheckValue(vn1.bugfix, vn2.bugfix) == 0)
						{
							if (CheckValue(vn1.other, vn2.other) == 1)
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
			}
		}
		return false;
	}
	
	private static int CheckValue(int v1, int v2)
	{
		int iRetVal = 0;
		if (v1 == v2)
		{
			iRetVal = 0;
		}
		else if (v1 < v2)
		{
			iRetVal = -1;
		}
		else if (v1 > v2)
		{
			iRetVal = 1;
		}
		return iRetVal;
	}

	public override int GetHashCode()
	{
		int hash = 17;
		hash = hash * 486187739 + major.GetHashCode();
		hash = hash * 486187739 + minor.GetHashCode();
		hash = hash * 486187739 + bugfix.GetHashCode();
		hash = hash * 486187739 + other.GetHashCode();
		hash = hash * 486187739 + dev.GetHashCode();
		return hash;
	}

	/// <summary>
	/// Gets the current version number.
	/// </summary>
	/// <returns>The current version number.</returns>
	public static string GetCurrentVersionNumberStr()
	{
		string strVer = "Not Found";
		strVer = GetAppVersion();
		return strVer;
	}

	public static PTVersionNumber GetCurrentVersionNumber()
	{
		PTVersionNumber vn = null;
		string strAppVersion = GetCurrentVersionNumberStr();
		vn = PTVersionNumber.ConvertFromString(strAppVersion);
		return vn;
	}

	/// <summary>
	/// Gets the app version from PTSettings
	/// </summary>
	/// <returns>The app version.</returns>
	private static string GetAppVersion()
	{
		return PTSettings.GetInstance().ReleaseVersion;
	}

	/// <summary>
	/// Determines whether every part of this version is zero.
	/// </summary>
	/// <returns><c>true</c> if no part is set; otherwise, <c>false</c>.</returns>
	public bool NotSet()
	{
		bool bNotSet = false;
		if( major == 0 && minor == 0 && bugfix == 0 && other == 0 )
		{
			bNotSet = true;
		}
		return bNotSet;
	}
	
	/// <summary>
	/// Determines whether this instance is valid.
	/// </summary>
	/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
	public bool IsValid()
	{
		bool bValid = false;
		bool bAtLeastOneNonZero = false;
		if( major > 0 || minor > 0 || bugfix > 0 || other > 0 )
		{
			bAtLeastOneNonZero = true;
		}
		if( bAtLeastOneNonZero == true )
		{
			if( this.major >= 0 && this.minor >= 0 && this.bugfix >= 0 && this.other >= 0 )
			{
				bValid = true;
			}
		}
		return bValid;
	}
	
	/// <summary>
	/// Determines whether this instance is a major update compared with the other version number
	/// </summary>
	/// <returns><c>true</c> if vn1 is a major update over vn2; otherwise, <c>false</c>.</returns>
	public static bool IsMajorUpdate( PTVersionNumber vn1, PTVersionNumber vn2 )
	{
		bool bRetVal = false;
		if( vn1 > vn2 )
		{
			if( vn1.major > vn2.major )
			{
				bRetVal = true;
			}
			else if( vn1.major == vn2.major )
			{
				if( vn1.minor > vn2.minor )
				{
					bRetVal = true;
				}
			}
		}
		return bRetVal;
	}
	
	/// <summary>
	/// Determines whether this instance is a minor update compared with the other version number
	/// </summary>
	/// <returns><c>true</c> if vn1 is a minor update over vn2; otherwise, <c>false</c>.</returns>
	public static bool IsMinorUpdate( PTVersionNumber vn1, PTVersionNumber vn2 )
	{
		bool bRetVal = false;
		if( vn1 > vn2 )
		{
			if( IsMajorUpdate( vn1, vn2 ) == false )
			{
				if( vn1.bugfix > vn2.bugfix )
				{
					bRetVal = true;
				}
				else if( vn1.bugfix == vn2.bugfix )
				{
					if( vn1.other > vn2.other )
					{
						bRetVal = true;
					}
				}
			}
		}
		return bRetVal;
	}
	
	/// <summary>
	/// Used by Game Objects to retrieve the version of the game for that execution, first or not
	/// </summary>
	/// <returns>The version first played.</returns>
	/// <param name="strVersionFirstPlayed">Version string first played</param>
	public static PTVersionNumber GetVersionFirstPlayed(string strVersionFirstPlayed)
	{
		PTVersionNumber vn = GetCurrentVersionNumber();
		// A null or empty string falls back to the current version.
		if (string.IsNullOrEmpty(strVersionFirstPlayed) == false)
		{
			vn = PTVersionNumber.ConvertFromString(strVersionFirstPlayed);
		}
		return vn;
	}
}
