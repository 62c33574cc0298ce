/*
 * Builds a query string with three parts. t is Unix time in seconds, n is a random prefix length,
 * and s is a double MD5 over t plus its first n characters, repeated twice.
 */
using Brinofen.Util;
using System;
using UnityEngine;

public class Encryption
{
    private static string t;
    private static int n;
    private static string st;
    private static string os;
    private static string s;

    public static string Get()
    {
        string param = string.Empty;
        t = GetTimestamp();
        // The int overload of Random.Range excludes its max, so a ten-digit t gives an n from 1 to
        // 9. With n=3, os is t plus its first three digits, then doubled.
        n = UnityEngine.Random.Range(1, t.Length);
        st = t.Substring(0, n);
        os = t + st;
        os += os;
        s = MD5Util.Md5Func(MD5Util.Md5Func(os).ToLower());
        param = "?t=" + t + "&n=" + n + "&s=" + s;
        return param;
    }

    public static string GetTimestamp()
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return Convert.ToInt64(ts.TotalSeconds).ToString();
    }
}
