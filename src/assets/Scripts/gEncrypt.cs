/*
 * Disguises integers, time values and rank values as strings for PlayerPrefs storage, and turns
 * them back. EncryptINT turns each decimal digit into three characters: a random filler, the digit
 * substituted through one of three letter tables, and the digit that selects the table; DecryptINT
 * reads them back three at a time. MsvgEncode packs a mission result as a six-digit time code
 * followed by a rank code scaled by a per-install value (ACCAH) kept in PlayerPrefs, and
 * MsvgDecode splits and reverses it. ToDB and FromDB add and remove two layers of Base64.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Decoded mission record: MsvgDecode fills t with the time in hundredths of a second and r with a
/// rank from 0 to 9, and gReg.ReadMission sets a to 1 or 0 from the achievement state.
/// </summary>
public class msvgFormat
{
	public int t;
	public int r;
	public int a;
}

public static class gEncrypt
{
	private static Dictionary<string, int> DigitsTableOne = null;
	private static Dictionary<string, int> DigitsTableTwo = null;
	private static Dictionary<string, int> DigitsTableThree = null;
	private static Dictionary<string, int> CharsTableOne = null;
	private static Dictionary<string, int> CharsTableTwo = null;
	private static Dictionary<string, int> CharsTableThree = null;
	
	public static string EncryptINT(int number)
	{
		string convertString = number.ToString();
		string returnCode = string.Empty;

		// Example: 42 becomes six characters; if the '4' draws tbl 2, its triple is a random
		// filler, then 'P' from table one, then '2'.
		for(int i=0, n=convertString.Length; i<n; i++)
		{
			returnCode += GetRndChars(1);
			// Random.Range with integer bounds excludes the upper one, so tbl runs from 0 to 9:
			// 0–3 pick table one, 4–6 table two and 7–9 table three.
			int tbl = UnityEngine.Random.Range(0,10);
			
			if(tbl <= 3)
			{
				returnCode += EncryptDigitTableOne(convertString[i].ToString());
			}else if(tbl <= 6){
				returnCode += EncryptDigitTableTwo(convertString[i].ToString());
			}else{
				returnCode += EncryptDigitTableThree(convertString[i].ToString());
			}
			returnCode += tbl.ToString();
		}
		return returnCode;
	}
	
	public static int DecryptINT(string encryptedNumber)
	{
		// Starting from "0" makes an empty input, or one whose letters match no table, parse to 0;
		// otherwise it only adds a leading zero.
		string returnString = "0";
		try {
			if(encryptedNumber != "NV")
			{
				// Each triple is filler, coded letter, selector; the filler is never read. The
				// selector picks the table, so the same letter, such as 'G', can stand for
				// different digits in tables one and two.
				for(int i=0, n=encryptedNumber.Length; i<n; i+=3)
				{
					if(int.Parse(encryptedNumber[i+2].ToString()) <= 3)
					{
						returnString += DecryptCharTableOne(encryptedNumber[i+1].ToString());
					}else if(int.Parse(encryptedNumber[i+2].ToString()) <= 6){
						returnString += DecryptCharTableTwo(encryptedNumber[i+1].ToString());
					}else{
						returnString += DecryptCharTableThree(encryptedNumber[i+1].ToString());
					}
				}
			}else{
				Debug.LogWarning("[gEncrypt]: Read 'NV' (not valid)  number. Return zero!");
			}
		}catch{
			Debug.LogWarning("[gEncrypt]: Catched invalid encrpyted number '"+encryptedNumber+"'. Return zero!");
		}
		return int.Parse(returnString,CultureInfo.InvariantCulture);
	}

// ---- Encrypt
	private static string EncryptDigitTableOne(string dig)
	{
		switch(dig)
		{
			case "0": return "G";
			case "1": return "W";
			case "2": return "K";
			case "3": return "T";
			case "4": return "P";
			case "5": return "M";
			case "6": return "Q";
			case "7": return "X";
			case "8": return "R";
			case "9": return "C";
			default: return string.Empty;
		}
	}
    private static string EncryptDigitTableTwo(string dig)
    {
        switch (dig)
        {
            case "0": return "I";
            case "1": return "S";
            case "2": return "Y";
            case "3": return "A";
            case "4": return "L";
            case "5": return "F";
            case "6": return "N";
            case "7": return "E";
            case "8": return "G";
            case "9": return "U";
            default: return string.Empty;
        }
    }
    private static string EncryptDigitTableThree(string dig)
    {
        switch (dig)
        {
            case "0": return "H";
            case "1": return "K";
            case "2": return "R";
            case "3": return "E";
            case "4": return "X";
            case "5": return "V";
            case "6": return "T";
            case "7": return "A";
            case "8": return "I";
            case "9": return "S";
            default: return string.Empty;
        }
    }
    /// <summary>
    /// Each Decrypt table is the exact inverse of the Encrypt table with the same number, and
    /// changing one without the other breaks stored values.
    /// </summary>
    private static string DecryptCharTableOne(string dig)
    {
        switch (dig)
        {
            case "G": return "0";
            case "W": return "1";
            case "K": return "2";
            case "T": return "3";
            case "P": return "4";
            case "M": return "5";
            case "Q": return "6";
            case "X": return "7";
            case "R": return "8";
            case "C": return "9";
            default: return string.Empty;
        }
    }
    private static string DecryptCharTableTwo(string dig)
    {
        switch (dig)
        {
            case "I": return "0";
            case "S": return "1";
            case "Y": return "2";
            case "A": return "3";
            case "L": return "4";
            case "F": return "5";
            case "N": return "6";
            case "E": return "7";
            case "G": return "8";
            case "U": return "9";
            default: return string.Empty;
        }
    }
    private static string DecryptCharTableThree(string dig)
    {
        switch (dig)
        {
            case "H": return "0";
            case "K": return "1";
            case "R": return "2";
            case "E": return "3";
            case "X": return "4";
            case "V": return "5";
            case "T": return "6";
            case "A": return "7";
            case "I": return "8";
            case "S": return "9";
            default: return string.Empty;
        }
    }
    public static string GetRndChars(int size)
    {
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz+/";
        string rndChars = string.Empty;
        for (int i = 0, b = size; i < b; i++)
		{
			rndChars += chars[UnityEngine.Random.Range(0,chars.Length)];
		}
        return rndChars;
    }

    public static string ToDB(this string input)
    {
        if (input.Length == 0) return string.Empty;
        // Two Base64 passes over UTF-8 text. FromDB must undo both, and Convert.FromBase64String
        // throws FormatException on text that is not Base64.
        return (input.toBase64().toBase64());
    }

    public static string FromDB(this string source)
    {
        if (source.Length == 0) return string.Empty;
		return source.fromBase64().fromBase64();
    }

    public static string ToMMSSMS(this float source)
    {
        // Zero and negative values show "00:00:00". Example: 75.4 gives 1 minute, 15 seconds and a
        // fraction near 0.4, shown as "01:15:40".
        if(source > 0)
        {
            int Minutes = Mathf.FloorToInt(source / 60F);
            int Seconds = Mathf.FloorToInt(source - Minutes * 60);
            float MillSeconds = source - Minutes * 60 - Seconds;
            // Fractions under 0.01 snap to 0 or 0.01 so that float residue does not show as
            // hundredths; fractions below 0.095 get a leading zero, so 0.05 shows as "05".
            if (MillSeconds < 0.01f) MillSeconds = MillSeconds < 0.005f ? 0.00f : 0.01f;

            string minDisp = Minutes < 1 ? "00" : Minutes < 10 ? "0" + Minutes.ToString() : Minutes.ToString();
            string secDisp = Seconds < 10 ? "0" + Seconds.ToString() : Seconds.ToString();
            string mSecDisp = MillSeconds < 0.01f ? "00" : MillSeconds < 0.095f ? "0" + Mathf.RoundToInt(MillSeconds * 100).ToString() : Mathf.Min(Mathf.RoundToInt(MillSeconds * 100), 99).ToString();

            return minDisp + ":" + secDisp + ":" + mSecDisp;
        }else{
            return("00:00:00");
        }
    }

    public static string ToTimeCode(this float source)
    {
		// The result is always six digits, two each for minutes, seconds and hundredths, with no
		// separators; MsvgDecode relies on that length.
		source = Mathf.Abs(source);
		
        int Minutes = Mathf.FloorToInt(source/60F);
        int Seconds = Mathf.FloorToInt(source-Minutes*60);
        float MillSeconds = source-Minutes*60-Seconds;
		if(MillSeconds < 0.01f) MillSeconds = MillSeconds < 0.005f ? 0.00f : 0.01f;
		
		// Minutes are coded as "55" for zero, "41"–"49" for one to nine, and as themselves from 10
		// to 39; anything above 39 is clamped to 39. Example: 75.4 becomes "41", "15" and "40",
		// giving "411540".
		string minDisp = Minutes < 1 ? "55" : Minutes < 10 ? "4"+Minutes.ToString() : Mathf.Clamp(Minutes,0,39).ToString();
		string secDisp = Seconds < 10 ? "0"+Seconds.ToString() : Seconds.ToString();
		string mSecDisp = MillSeconds < 0.01f ? "00" : MillSeconds < 0.095f ? "0"+Mathf.RoundToInt(MillSeconds*100).ToString() : Mathf.Min(Mathf.RoundToInt(MillSeconds*100),99).ToString();
		
		return string.Empty+minDisp+secDisp+mSecDisp;
    }

    public static float FromTimeCode(this string source)
    {
	 	int intOut;
		bool conversionWasSuccessful = int.TryParse(source, out intOut);
		
		// Needs an all-digit string of at least five characters; anything else returns 0.
		if (conversionWasSuccessful && source.Length >= 5)
		{
			float mns;
		 	int intMsc, intSec, intMns;
			float MillSeconds, Minutes, Seconds;
			
			// The hundredths come from the last three digits modulo 100, so the overlapping
			// seconds digit drops out: for "411540", 540/100 = 5.4, minus 5, gives 0.4.
			bool msecS = int.TryParse(source.Substring(source.Length-3,3),out intMsc);
			bool secsS = int.TryParse(source.Substring(source.Length-4,2),out intSec);
			bool minsS = int.TryParse(source.Substring(0,source.Length-4),out intMns);
		
			if(msecS)
			{
				MillSeconds	= intMsc == 0 ? 0 : (intMsc/100f-Mathf.FloorToInt(intMsc/100f));
			}else{
				Debug.LogWarning("[gEncrypt]: Error while pharse MSec("+intMsc+"). Source[l-3,3] may not be a number!");
				return 0;
			}
		
			if(secsS && intSec < 60)
			{
				Seconds	= intSec;
			}else{
				Debug.LogWarning("[gEncrypt]: Error while pharse Secs("+intSec+"). Source[l-4,2] may not be a number or >=60!");
				return 0;
			}
		
			if(minsS)
			{
				// Reverses ToTimeCode's minute coding: 55 means 0 and values above 39 lose 40, so
				// "41" gives 1 minute and the total is 60 + 15 + 0.4 = 75.4.
				mns	= intMns == 55 ? 0 : intMns > 39 ? intMns-40 : intMns;
			}else{
				Debug.LogWarning("[gEncrypt]: Error while pharse Mins("+intMns+"). Source[0,l-4] may not be a number!");
				return 0;
			}
			
			Minutes	= 60*mns;
		
			return Minutes+Seconds+MillSeconds;
		}else{
			return 0f;
		}
    }
	
	public static string ToRankCode(this int source)
	{
	 	int intOut = 0;
		// ACCAH stores a random value from 20000 to 89998, so its first two decoded digits, read
		// into intOut, run from 20 to 89 and pass the > 9 check.
		bool accChkInt = ACCAH.ToString().Length > 2 && int.TryParse(DecryptINT(ACCAH).ToString().Substring(0,2),out intOut);
		
		if(accChkInt && intOut > 9)
		{
			if(source > 0)
			{
				// Example: with intOut 37 and rank 5, the code is "185". A rank of 0 or less, or
				// an unusable ACCAH, gives a random 1001–9999 instead.
				return(intOut*(Mathf.Clamp(source,0,99))).ToString();
			}else{
				return(UnityEngine.Random.Range(1001,10000).ToString());
			}
		}else{
			Debug.LogWarning("[gEncrypt]: Error while pharse ACCAH or hash return a number out of range!");
			return(UnityEngine.Random.Range(1001,10000).ToString());
		}
	}
	
	public static int FromRankCode(this string source)
	{
	 	int intMix = 0;
		bool srcOk = source.Length > 0 && int.TryParse(source,out intMix);
		
		if(srcOk)
		{
			int intOut = 0;
			bool accChkInt = ACCAH.Length > 2 && int.TryParse(DecryptINT(ACCAH).ToString().Substring(0,2),out intOut);
			// Checks that dividing by the integer quotient gives back intOut: for 185 and intOut
			// 37, 185/5 = 37 passes, and the result is 185/37 = 5.
			bool codeChk = accChkInt && intOut > 9 && intMix > 0 && intMix/(intMix/intOut) == intOut;
			
			if(codeChk)
			{
				return(Mathf.RoundToInt(intMix/intOut));
			}else{
				Debug.LogWarning("[gEncrypt]: Error source is not valid!");
				// This fallback is always above 9, so MsvgDecode turns it into rank 0.
				return(UnityEngine.Random.Range(1001,10000));
			}
		}else{
			Debug.LogWarning("[gEncrypt]: Error source is not a number or out of range!");
			return(UnityEngine.Random.Range(1001,10000));
		}
	}
	
    private static string ConvertFixedFA(int number, int cn)
    {
        // Deterministic: the table-one digits of the two offset numbers, passed through ToDB, so
        // the same arguments always name the same PlayerPrefs key.
        return (sFixed(number+384)+sFixed(cn+726)).ToDB();
    }

    public static string ACCAH
    {
        get
        {
			// Created once per PlayerPrefs store. The getter returns the encrypted string, and
			// callers pass it to DecryptINT.
			if(!PlayerPrefs.HasKey(ConvertFixedFA(100,50)))
			{
				int ppaHash	= UnityEngine.Random.Range(20000,89999);
        		PlayerPrefs.SetString(ConvertFixedFA(100,50), EncryptINT(ppaHash));
				Debug.LogWarning("Warning: PPAHash not found. Generating new one!");
			}
			return(PlayerPrefs.GetString(ConvertFixedFA(100,50)));
        }
    }
    private static string sFixed(int data)
    {
        string convertString = data.ToString();
        string returnCode = string.Empty;

        for (int i = 0, n = convertString.Length; i < n; i++)
            returnCode += EncryptDigitTableOne(convertString[i].ToString());

        return returnCode;
    }
    
	public static string MsvgEncode(float t, int r)
	{
		// A six-digit time code followed by the rank code, e.g. "411540" + "185" = 411540185; r is
		// clamped to 0–999 first.
		string strBuild = t.ToTimeCode()+gEncrypt.ToRankCode(Mathf.Clamp(r,0,999));
		int intOut;
		bool conversionWasSuccessful = int.TryParse(strBuild, out intOut);
		if(!conversionWasSuccessful)
		{
			Debug.LogWarning("[MSVG-ENCODER]: Warning '"+strBuild+"' may not an valid int!");
		}
		// If the concatenation does not parse as an int, for example because it has too many
		// digits, the result is an empty string.
		return (conversionWasSuccessful && intOut >= 0 ? EncryptINT(intOut) : string.Empty);
	}
	
	public static msvgFormat MsvgDecode(string data)
	{
		int intFound	= 0;
		int timeCode	= 0;
		int rankCode	= 0;
		
		if(data.Length > 0)
		{
			intFound	= DecryptINT(data);
			
			// t 		<- decode time code
			if(intFound > 99999)
			{	string limZ = intFound.ToString().Substring(0,6);
				// A value above 99999 has at least six digits, the length of a time code.
				// FromTimeCode returns seconds, kept as rounded hundredths, so 75.4 gives 7540.
				timeCode 	= Mathf.RoundToInt(limZ.FromTimeCode()*100);
			}else{
				Debug.LogWarning("[MSVG-DECODER]: Warning '"+intFound+"' may not contains readable time data!");
			}
			
			// r 		<- decode rank code
			if(intFound > 999999)
			{	string limZ = intFound.ToString().Substring(6,intFound.ToString().Length-6);
				// The digits after the first six form the rank code; any result outside 0–9
				// becomes 0, and so does FromRankCode's random fallback.
				rankCode 	= limZ.FromRankCode();
				rankCode 	= rankCode < 0 || rankCode > 9 ? 0 : rankCode;
			}else{
				Debug.LogWarning("[MSVG-DECODER]: Warning '"+intFound+"' may not contains readable rank data!");
			}
		}
		
		return (new msvgFormat() { t = timeCode, r = rankCode } );
	}

	private static string toBase64(this string input)
	{
		if(input.Length == 0) return string.Empty;
		byte[] encByte = Encoding.UTF8.GetBytes(input);
		return Convert.ToBase64String(encByte, Base64FormattingOptions.None);
	}
	
	private static string fromBase64(this string source)
	{
		if(source.Length == 0) return string.Empty;
		byte[] decByte = Convert.FromBase64String(source);
		return Encoding.UTF8.GetString(decByte);
	}
}
