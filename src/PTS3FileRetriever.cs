/*
 * Downloads objects from an Amazon S3 bucket as Unity coroutines and hands each result to a named
 * handler method through SendMessage. Awake copies the bucket, key pair and region from
 * PTServerSettings into fields, so it must run before any request. S3Request_GET starts either an
 * unauthenticated or a SigV2-signed coroutine. Both check connectivity first and pass a null WWW
 * when the device is offline. A failed SigV2 request is retried once, with its date taken from a
 * time server. The SigV4 coroutine and its hashing and encoding helpers also build a signed
 * request, but S3Request_GET never starts it.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;

using DeltaDNA.MiniJSON;

/* ---------------------------------------------------------------------------------------
 * PTS3FileRetriever Class
 * 
 * ---------------------------------------------------------------------------------------*/
public class PTS3FileRetriever : MonoBehaviour
{
	/// <summary>
	/// Last element of the SigV4 credential scope; getSignatureKey hashes it in the final step that
	/// derives the signing key.
	/// </summary>
	const string AWS4_REQUEST = "aws4_request";	// AWS Termination String
	
	/// <summary>
	/// Gates the Debug.Log calls in S3Request_GET_SigV4 that print the intermediate signing
	/// strings.
	/// </summary>
	private bool enableDebugOutput = false;
	
	// --------------------------------------------------------------------
	// Auth Type for each S3 Object
	public enum S3AuthType
	{
		/// <summary>
		/// Plain GET of the object URL, with no extra headers.
		/// </summary>
		None,					// Unauthenticated
		/// <summary>
		/// Signed with HMAC-SHA1 over a canonical string. The enum has no SigV4 member, so
		/// S3Request_GET cannot select that coroutine.
		/// </summary>
		SigV2,					// Request Autherized with AWS Authentication Version 2
	}
	
	
	private string m_awsBucket = string.Empty;					// AWS Account Bucket
	private string m_accessKeyID = string.Empty;				// AWS Access Key
	/// <summary>
	/// Used only as HMAC key material and never placed in a header or URL.
	/// </summary>
	private string m_secretAccessKey = string.Empty;			// AWS Secret Access Key

	/// <summary>
	/// Path-style base URL ending in a slash, so item names are appended directly. m_s3URL holds
	/// the same value, and the signed paths read that field.
	/// </summary>
	private string m_s3URLBasePathHosted = string.Empty;
	private string m_s3URL = string.Empty;

	/// <summary>
	/// Read only by the SigV4 credential scope and key derivation.
	/// </summary>
	private string m_region = string.Empty;

	// --------------------------------------------------------------------
	//
	void Awake()
	{
		// set up S3 path
		m_awsBucket 				= PTServerSettings.AWSBucketName;
		m_accessKeyID				= PTServerSettings.AWSAccessKeyID;
		m_secretAccessKey			= PTServerSettings.AWSSecretAccessKey;

		// The bucket is a path segment here, which matches the "/bucket/item" resource that the
		// SigV2 canonical string signs.
		m_s3URLBasePathHosted 		= "https://s3.amazonaws.com/" + m_awsBucket + "/";
		m_s3URL 					= m_s3URLBasePathHosted;

		m_region					= PTServerSettings.AWSRegion;
	}

	// Sends a message to the calling object notifying of an attempt to retrieve an S3 Object
	// Message Args wrap the WWW response (null if there is no internet connection)
	public void S3Request_GET( string itemName, S3AuthType authType, string responseHandlerFunction, GameObject TargetObject = null )
	{
		// Each enum value starts its own coroutine. The default case starts nothing, and then no
		// handler message is ever sent.
		switch( authType )
		{
		case S3AuthType.None:
			StartCoroutine( S3Request_GET_NoSecurity( itemName, responseHandlerFunction, TargetObject ) );
			break;
				
		case S3AuthType.SigV2:
			StartCoroutine( S3Request_GET_SigV2( itemName, responseHandlerFunction, TargetObject ) );
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Wraps the response, which may be null, in S3ResponseReceivedMessageArgs and sends it by
	/// method name. When TargetObject is null, the message goes to this component's own GameObject.
	/// SendMessage requires a receiver by default, so a misspelled handler name shows up as a
	/// logged error at run time.
	/// </summary>
	void PassResponseToObject(WWW Response,  string responseHandlerFunction, GameObject TargetObject = null)
	{
		var args = new S3ResponseReceivedMessageArgs(Response);
		if (TargetObject != null)
		{
			TargetObject.SendMessage(responseHandlerFunction, args);
		}
		else
		{
			SendMessage(responseHandlerFunction, args);		// Send Message to our own gameobject
		}
	}

	// Download a file from a given S3 bucket without any authentication
	IEnumerator S3Request_GET_NoSecurity( string itemName, string responseHandlerFunction, GameObject TargetObject = null )
	{
		// Being offline is reported as a null response rather than as an error, so handlers must
		// null-check Response before reading it.
		if (PTInternet.IsConnected_())
		{
			string url = "https://s3.amazonaws.com/" + m_awsBucket + "/" + itemName;
			WWW request = new WWW(url);
			
			// Yielding a WWW suspends the coroutine until the download finishes or fails. Any
			// failure stays in request.error for the handler to inspect.
			yield return request;

			PassResponseToObject(request, responseHandlerFunction, TargetObject);
		}
		else
		{
			PassResponseToObject(null, responseHandlerFunction, TargetObject);
		}
		
		yield return null;
	}
	
	// Download a file from a given S3 bucket using AWS V2 Autherization 
	IEnumerator S3Request_GET_SigV2( string itemName, string responseHandlerFunction, GameObject TargetObject = null, bool useServerDate = false )
	{
		if (PTInternet.IsConnected_())
		{
			// Uses the yyyyMMddTHHmmssZ pattern. T and Z are not .NET format specifiers, so they
			// appear in the output literally.
			string dateString = DateTime.UtcNow.ToString( "yyyyMMddTHHmmssZ" );

			// Only the retry further down sets this, so the device clock is always tried first.
			if (useServerDate)
			{
				WWW requestDate = new WWW("http://bravadex.com/time.php");		// Load the server time as this should always be correct - but here for completeness only
				yield return requestDate;
				// GetServerTime runs before the error check. An empty response body gives an empty
				// string rather than null, so in that case only the error test rejects the
				// response.
				dateString = GetServerTime(requestDate.text);
				
				// Either failure ends the chain with a null response, and no further retry
				// follows.
				if (!string.IsNullOrEmpty(requestDate.error) || dateString == null)
				{
					PassResponseToObject(null, responseHandlerFunction, TargetObject);
					yield break;
				}
			}
			
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("x-amz-date", dateString);	

			// SigV2 string to sign: the verb, then empty Content-MD5, Content-Type and Date lines,
			// then x-amz-date as the only amz header, then the bucket/item resource. Header name
			// and value must match exactly what is sent.
			string canonicalString = "GET\n\n\n\nx-amz-date:" + dateString + "\n/" + m_awsBucket + "/" + itemName;

			UTF8Encoding ae = new UTF8Encoding();
			// HMAC-SHA1 keyed with the UTF-8 secret. The Base64 digest follows the access key in
			// the Authorization header.
			HMACSHA1 signature = new HMACSHA1();
			signature.Key = ae.GetBytes(m_secretAccessKey);
			byte[] bytes = ae.GetBytes(canonicalString);
			byte[] moreBytes = signature.ComputeHash(bytes);
			string encodedCanonical = Convert.ToBase64String(moreBytes);

			headers.Add("Authorization", "AWS " + m_accessKeyID + ":" + encodedCanonical);

			string url = m_s3URL + itemName;

			// The appended tick count makes each request URL differ from every earlier one. This
			// query is not part of the resource signed above.
			url += "?make_url_unique" + DateTime.UtcNow.Ticks.ToString();
			
			WWW request = new WWW(url, null, headers);

			yield return request;

			// The retry path forwards its response whether or not it failed, so one chain makes at
			// most two S3 attempts.
			if (useServerDate)	// if requesting with server time, pass back response - worst case the other object doesn't like it.
			{
				PassResponseToObject(request, responseHandlerFunction, TargetObject);
			}
			else
			{
				if (!string.IsNullOrEmpty(request.error))
				{
					// Any error triggers the retry with server time, not only a rejection for
					// clock skew. This coroutine then ends without calling the handler and leaves
					// that to the retry.
					StartCoroutine( S3Request_GET_SigV2( itemName, responseHandlerFunction, TargetObject, true ) );
				}
				else
				{
					PassResponseToObject(request, responseHandlerFunction, TargetObject);
				}
			}
		}
		else
		{
			PassResponseToObject(null, responseHandlerFunction, TargetObject);
		}
		
		yield return null;
	}
	
	// Not used at the moment
	IEnumerator S3Request_GET_SigV4( string itemName, string responseHandlerFunction, GameObject TargetObject = null )
	{
		// Unlike the other two paths, this coroutine does not check connectivity and always logs.
		UnityEngine.Debug.Log( "Trying To Download: " + itemName + " - Using SigV4" );
		
		Dictionary<string, string> headers = new Dictionary<string, string>();		
		string dateString = DateTime.UtcNow.ToString( "ddd, dd MMM yyyy HH:mm:ss " ) + "GMT";
		string dateCondensedString = DateTime.UtcNow.ToString( "yyyyMMddTHHmmssZ" );
		string date = System.DateTime.UtcNow.ToString("yyyyMMdd");
		
		headers.Add("Host", m_awsBucket + ".s3.amazonaws.com");
		headers.Add("x-amz-date", dateString);
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("Date: " + dateString);
			UnityEngine.Debug.Log("DateCondensedString: " + dateCondensedString);
		}
		
		// Lowercase hex SHA-256 of an empty body. A GET sends no payload, so this one value serves
		// as both the x-amz-content-sha256 header and the canonical payload hash.
		string emptyPayloadEmptyStringHashHex = HashHex(string.Empty);
		
		headers.Add("x-amz-content-sha256", emptyPayloadEmptyStringHashHex);
				
		string canonicalString = "GET\n";
		// encodeSlash is false here, so path separators stay literal and only characters inside
		// segments are encoded.
		canonicalString += UriEncode("/" + itemName, false) + "\n";	// canonicalUri
		canonicalString += "\n";									// canonicalQueryString
		canonicalString += "host:" + m_awsBucket + ".s3.amazonaws.com\n" + "x-amz-content-sha256:\n" + "x-amz-date:" + dateCondensedString + "\n";
		// The signed header names, semicolon-separated and sorted, must match the SignedHeaders
		// entry of the Authorization header built below.
		canonicalString += "host;x-amz-content-sha256;x-amz-date\n";
		canonicalString += emptyPayloadEmptyStringHashHex;
		
		
		string canonicalHashString = HashHex(canonicalString);
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("canonical string: " + canonicalString);
			UnityEngine.Debug.Log("canonical hash hex string: " + canonicalHashString);
		}
		
		// String to sign: the algorithm, the timestamp, the scope date/region/s3/aws4_request, and
		// the hash of the canonical request, one per line.
		string StringToSign = "AWS4-HMAC-SHA256" + '\n';
		StringToSign += dateCondensedString  + '\n';
		StringToSign += date + "/" + m_region + "/s3/aws4_request" + '\n';
		StringToSign += canonicalHashString;
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("String To Sign = " + StringToSign);
		}
		
		UTF8Encoding ae = new UTF8Encoding();
		HMACSHA256 signature = new HMACSHA256();
		// The key comes from the chained HMACs in getSignatureKey, not from the raw secret.
		signature.Key = getSignatureKey(m_secretAccessKey, date, m_region, "s3");
		byte[] bytes = ae.GetBytes(StringToSign);
		byte[] moreBytes = signature.ComputeHash(bytes);
		// Lowercase hex with BitConverter's dashes removed; for example, bytes 0xAB, 0x01 become
		// "ab01".
		string signatureHex = BitConverter.ToString(moreBytes).Replace("-", string.Empty).ToLower();
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("SignatureHex = " + signatureHex);
		}
				
		string credentialStr = "AWS4-HMAC-SHA256 Credential=" + m_accessKeyID + "/" + date + "/" + m_region + "/s3/aws4_request";
		string signedHeadersStr = "SignedHeaders=host;x-amz-content-sha256;x-amz-date";
		string signatureStr = "Signature=" + signatureHex;
		string AuthorizationHeader = string.Empty;
		AuthorizationHeader += credentialStr + "," + signedHeadersStr + "," + signatureStr;
		headers.Add("Authorization", AuthorizationHeader);
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("AuthorizationHeader = " + AuthorizationHeader);
		}
		
		string url = m_s3URL + itemName;
		WWW request = new WWW(url, null, headers);
		
		if (enableDebugOutput)
		{
			UnityEngine.Debug.Log("url = " + url);
		}
		
		yield return request;

		PassResponseToObject(request, responseHandlerFunction, TargetObject);

		yield return null;
	}
	
		
		
	/////////////////////////////////////////////////////
	/// AWS Auth Version 4 Helper Functions
	/// 
	
	// Compute the final AWS SigV4 signing key
	private static byte[] HmacSHA256(String data, byte[] key)
	{
		// One HMAC-SHA256 step: the algorithm is looked up by name, given the key, and run over
		// the UTF-8 bytes of data. getSignatureKey chains four of these steps.
		String algorithm="HmacSHA256";
		KeyedHashAlgorithm kha = KeyedHashAlgorithm.Create(algorithm);
		kha.Key = key;
		
		return kha.ComputeHash(Encoding.UTF8.GetBytes(data));
	}
	
	// Create the AWS SigV4 signing key
	static byte[] getSignatureKey(string key, string dateStamp, string regionName, string serviceName) 
	{	
		// Each step's output keys the next one: the secret prefixed with "AWS4", then the date
		// stamp, region, service and terminator. The final key depends on all four and changes
		// whenever the yyyyMMdd date changes.
		byte[] kSecret = Encoding.UTF8.GetBytes(("AWS4" + key).ToCharArray());
		byte[] kDate = HmacSHA256(dateStamp, kSecret);
		byte[] kRegion = HmacSHA256(regionName, kDate);
		byte[] kService = HmacSHA256(serviceName, kRegion);
		byte[] kSigning = HmacSHA256(AWS4_REQUEST, kService);

		return kSigning;	
	}
	
	// AWS SigV4 string hashing
	string HashHex(string value)
	{
		// Returns lowercase hex SHA-256 of the UTF-8 text, always 64 characters long.
		string hashedStringHex = string.Empty;
		UTF8Encoding ae = new UTF8Encoding();

		string algorithm="SHA256";
		HashAlgorithm ha = HashAlgorithm.Create(algorithm);
		
		byte[] bytes = ae.GetBytes(value);
		hashedStringHex = BitConverter.ToString(ha.ComputeHash(bytes)).Replace("-", string.Empty).ToLower();
		 
		 return hashedStringHex;
	}
	
	public static string ByteArrayToString(byte[] ba)
	{
		// Uppercase hex with the dashes stripped; for example, {0x0A, 0xFF} gives "0AFF". Unlike
		// HashHex, this keeps the uppercase.
		string hex = BitConverter.ToString(ba);
		return hex.Replace("-","");
	}
	
	public static string UriEncode(string input, bool encodeSlash)
	{
		StringBuilder _sb = new StringBuilder();
		
		for (int i = 0; i < input.Length; i++)
		{
			char symbol = (char)input[i];
			
			// The RFC 3986 unreserved characters pass through unchanged.
			if ((symbol >= 'A' && symbol <= 'Z') || (symbol >= 'a' && symbol <= 'z') || (symbol >= '0' && symbol <= '9') || symbol == '_' || symbol == '-' || symbol == '~' || symbol == '.')
			{
				_sb.Append(symbol);
			}
			else if (symbol == '/')
			{
				// encodeSlash chooses between "%2F" and a literal slash.
				_sb.Append(encodeSlash ? "%2F" : symbol.ToString());
			}
			else
			{
				_sb.Append(ConvertStringToHex(symbol.ToString(), Encoding.UTF8));
			}
		}
		
		return _sb.ToString();
	}

	/// <summary>
	/// Produces two uppercase hex digits per encoded byte. A non-ASCII character encodes to several
	/// UTF-8 bytes and so yields four or more digits.
	/// </summary>
	public static string ConvertStringToHex(string input, Encoding encoding)
	{
		Byte[] stringBytes = encoding.GetBytes(input);
		StringBuilder sbBytes = new StringBuilder(stringBytes.Length * 2);
		
		foreach (byte b in stringBytes)
		{
			sbBytes.AppendFormat("{0:X2}", b);
		}
		return sbBytes.ToString();
	}
	

	// Extract the current Server Time from the time server response
	private string GetServerTime(string wwwResponse)
	{
		// Empty input returns the empty string and unparseable JSON returns null.
		// S3Request_GET_SigV2 treats null, like a request error, as failure.
		string timeString = string.Empty;

		if (!string.IsNullOrEmpty(wwwResponse))
		{		
			Dictionary<string, object> jsonDict = Parse( wwwResponse );
			
			if (jsonDict == null)
			{
				return null;
			}

			// A missing field defaults to 0. A year, month or day of 0 makes the DateTime
			// constructor below throw ArgumentOutOfRangeException.
			int year = PTJSONUtil.GetInt( jsonDict, "year", 0 );
			int month = PTJSONUtil.GetInt( jsonDict, "month", 0 );
			int day = PTJSONUtil.GetInt( jsonDict, "day", 0 );
			int hour = PTJSONUtil.GetInt( jsonDict, "hour", 0 );
			int minute = PTJSONUtil.GetInt( jsonDict, "minute", 0 );
			int second = PTJSONUtil.GetInt( jsonDict, "second", 0 );

			// Uses the same pattern as the device-clock date string, so the retry signs a
			// timestamp in an identical format.
			timeString = (new DateTime(year, month, day, hour, minute, second)).ToString("yyyyMMddTHHmmssZ");
		}
		return timeString;
	}
	
	public static Dictionary<string, object> Parse( string json ) 
	{
		// MiniJSON returns a Dictionary for a JSON object. The direct cast throws
		// InvalidCastException when the top-level value is anything else, such as an array.
		object deserialized = Json.Deserialize( json );
		Dictionary<string, object> result = (Dictionary<string, object>)deserialized;
		return result;
	}


}


/* ---------------------------------------------------------------------------------------
 * S3ResponseReceivedMessageArgs Class
 *  
 * ---------------------------------------------------------------------------------------*/

/// <summary>
/// Message arguments carrying the response of a finished S3 download.
/// </summary>
public class S3ResponseReceivedMessageArgs
{
	/// <summary>
	/// Null when the device was offline or the time-server step failed.
	/// </summary>
	public WWW Response;
			
	public S3ResponseReceivedMessageArgs()
	{
	}
	
	public S3ResponseReceivedMessageArgs(WWW _Response)
	{
		Response = _Response;
	}
}
