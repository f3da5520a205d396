/*
 * Static helpers: deep copies by serialization, random enum values, MD5 hex digests, Unix-epoch
 * millisecond times, round-trip double text, unit and pixel conversion, file URLs, a platform tag,
 * and writing bytes to a file.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;

public class Utils {

    /// <summary>
    /// Other platforms are absent, so GetCurrentPlatformSmallName throws KeyNotFoundException on
    /// them.
    /// </summary>
    public static Dictionary<RuntimePlatform,string> runtimeAbrv = new Dictionary<RuntimePlatform, string>()
    {
        { RuntimePlatform.OSXEditor,           "osx" },
        { RuntimePlatform.OSXPlayer,           "osx" },
        { RuntimePlatform.WindowsEditor,       "win" },
        { RuntimePlatform.WindowsPlayer,       "win" },
        { RuntimePlatform.Android,             "and" },
        { RuntimePlatform.IPhonePlayer,        "ios" }
    };
    
    /// <summary>
    /// Subtracting this from DateTime.UtcNow gives milliseconds since the Unix epoch.
    /// </summary>
    private static DateTime epoch = new DateTime(1970, 1, 1, 0,0,0);

    /// <summary>
    /// Serializing to memory and reading it back gives an independent copy; every object in the
    /// graph must be serializable, or Serialize throws.
    /// </summary>
    public static object DeepCloneObject(object obj)
    {
        object objResult = null;

        using(MemoryStream ms = new MemoryStream())
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, obj);

            ms.Position = 0;
            objResult = bf.Deserialize(ms);
        }

        return objResult;
    }

    public static T GetRandomEnum<T>()
    {
        System.Array values = System.Enum.GetValues(typeof(T));
        // With int bounds, Random.Range excludes the maximum, so the index runs from 0 to Length -
        // 1.
        return (T) values.GetValue(UnityEngine.Random.Range(0,values.Length));
    }
    
    public static string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        // ASCII encoding turns each non-ASCII character into '?', so such inputs can share a hash.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);
     
        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // X2 gives two uppercase hex digits per byte, so the result is 32 characters.
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    public static double TimeMSDouble()
    {
        return (DateTime.UtcNow - epoch).TotalMilliseconds;
    }

    public static string TimeMS()
    {
        return TimeMSDouble().ToString();
    }
    
    public static double StringToDouble(string target)
    {
        // Null or empty gives 0; other text is parsed with the current culture and throws on a bad
        // format.
        if(string.IsNullOrEmpty(target)) { return 0; }
        return Double.Parse(target);
    }

    public static string DoubleToString(double target)
    {
        // The R format keeps enough digits for StringToDouble to restore the same value.
        return target.ToString("R");
    }

    public static float InchToCentimeter(float i)
    {
        return i * 2.54f;
    }

    public static float CentimeterToInch(float c)
    {
        return c / 2.54f;
    }

    public static float InchToRealPixel(float i)
    {
        if(Screen.dpi > 0)
        {
            return i * Screen.dpi;
        }

        Debug.Log("DPI NOT FOUND ");
        // Falls back to 96 dpi when Screen.dpi is 0; for example, 2 inches at 326 dpi is 652
        // pixels.
        return i * 96;
    }

    public static string LocalPath(string url)
    {
        string nurl = System.Uri.EscapeUriString(url.Replace('\\','/'));
        string scheme = "file:///";
        return scheme + nurl;
    } 

    public static string GetCurrentPlatformSmallName()
    {
        return runtimeAbrv[Application.platform];
    }

    public static bool ByteArrayToFile( string a_filePath, byte[] a_bytes)
    {
        FileStream stream = null;
        try
        {
            // FileMode.Create overwrites an existing file. Errors are logged and reported as
            // false, and the file is closed.
            stream = new FileStream(a_filePath, FileMode.Create, FileAccess.Write);
            stream.Write(a_bytes, 0, a_bytes.Length);
            stream.Flush();
            stream.Close();
            stream.Dispose();
            return true;
        } 
        catch (Exception exception) 
        {
            Debug.Log("Exception caught in process: " + exception.ToString());
            if (stream != null)
                stream.Dispose();
        }

        return false;
    }
}
