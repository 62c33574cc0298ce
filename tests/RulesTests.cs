/*
 * Checks helpers that need no running scene: a JSON table file, byte, time and text formatting,
 * MD5 of strings and files, request signing as the resource server checks it, and the mapping from
 * UI types to prefab paths and scripts. Each table test gets its own temp folder, so no table
 * state is shared.
 */
using System;
using System.IO;
using System.Net.Http;
using Brinofen.Util;
using FenraTo.UI;
using ResourceServerStandIn;
using Xunit;

/// <summary>Rules that need no running scene: local JSON table, strings, signature, MD5, UI paths.</summary>
public class RulesTests
{
    /// <summary>
    /// A new temp folder on each call; the returned path does not exist yet, so every table test
    /// starts without a file.
    /// </summary>
    static string NewTable() { return Path.Combine(Directory.CreateTempSubdirectory("veldarex-table-").FullName, "table"); }

    [Fact]
    public void JsonTextUtil_AddFindModifyDelete()
    {
        string table = NewTable();
        JsonTextUtil.Add(table, "{\"Id\":\"1\",\"V\":\"a\"}");
        JsonTextUtil.Add(table, "{\"Id\":\"2\",\"V\":\"b\"}");
        Assert.Equal(new[] { "{\"Id\":\"2\",\"V\":\"b\"}" }, JsonTextUtil.Finds(table, "Id", "2"));
        Assert.Empty(JsonTextUtil.Finds(table, "Id", "3"));

        JsonTextUtil.Modify(table, "{\"Id\":\"2\",\"V\":\"c\"}", "Id", "2");
        JsonTextUtil.Modify(table, "{\"Id\":\"3\",\"V\":\"d\"}", "Id", "3");
        // Modify replaced the matching entry where it stood and, finding no entry with Id 3,
        // appended the new one at the end.
        Assert.Equal(new[] { "{\"Id\":\"1\",\"V\":\"a\"}", "{\"Id\":\"2\",\"V\":\"c\"}", "{\"Id\":\"3\",\"V\":\"d\"}" }, JsonTextUtil.Read(table));

        JsonTextUtil.Delete(table, "Id", "1");
        Assert.Equal(new[] { "{\"Id\":\"2\",\"V\":\"c\"}", "{\"Id\":\"3\",\"V\":\"d\"}" }, JsonTextUtil.Read(table));
        JsonTextUtil.Delete(table, "Id", "2");
        JsonTextUtil.Delete(table, "Id", "3");
        // Deleting the last entry removes the file itself.
        Assert.False(File.Exists(table));
    }

    [Fact]
    public void JsonTextUtil_RefusesUnknownOrEmptyKeysAndMissingFiles()
    {
        string table = NewTable();
        // A missing file gives null, unlike the empty result for a file without a match.
        Assert.Null(JsonTextUtil.Read(table));
        Assert.Null(JsonTextUtil.Finds(table, "Id", "1"));
        // Modify on a missing file creates it holding that entry.
        JsonTextUtil.Modify(table, "{\"Id\":\"1\"}", "Id", "1");
        Assert.Equal(new[] { "{\"Id\":\"1\"}" }, JsonTextUtil.Read(table));

        // A key absent from the entries, or an empty key, gives null.
        Assert.Null(JsonTextUtil.Finds(table, "Name", "1"));
        Assert.Null(JsonTextUtil.Finds(table, "", "1"));
        // One key the entries lack is enough to delete nothing, even though Id 1 alone would
        // match.
        JsonTextUtil.Delete(table, new TextKeys { Key = "Id", Value = "1" }, new TextKeys { Key = "Name", Value = "x" });
        Assert.Equal(new[] { "{\"Id\":\"1\"}" }, JsonTextUtil.Read(table));
    }

    [Fact]
    public void StringUtil_ConvertsBytesTimesAndCutsText()
    {
        // Below 1024 the value stays in bytes.
        Assert.Equal("1000B", StringUtil.ByteConversion(1000));
        Assert.Equal("2KB", StringUtil.ByteConversion(2048));
        // 1572864 is 1.5 x 1024 x 1024; the decimal separator follows the current culture, hence
        // ToString.
        Assert.Equal(1.5.ToString() + "MB", StringUtil.ByteConversion(1572864));
        Assert.Equal("2GB", StringUtil.ByteConversion(2.0 * 1024 * 1024 * 1024));
        Assert.Equal("02:05", StringUtil.SecondToHour(125));
        // 3725.9 s is 1 h 2 min 5 s with the fraction dropped; under an hour only minutes and
        // seconds show.
        Assert.Equal("01:02:05", StringUtil.SecondToHour(3725.9));
        Assert.Equal("00:59", StringUtil.SecondToHour(59));
        // Longer text is cut to the limit and gets "..."; text exactly at the limit stays as it
        // is.
        Assert.Equal("abc...", StringUtil.InterceptionLength("abcdef", 3));
        Assert.Equal("abc", StringUtil.InterceptionLength("abc", 3));
    }

    [Fact]
    public void Md5_OfStringsAndFiles()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Util.Md5Func("abc"));
        string file = NewTable();
        File.WriteAllText(file, "abc");
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Util.Get(file));
        // A missing file gives an empty string rather than an exception.
        Assert.Equal(string.Empty, MD5Util.Get(file + ".missing"));
    }

    [Fact]
    public void Encryption_SignatureIsWhatTheServerChecks()
    {
        using (ResourceServer server = new ResourceServer(TestKit.SampleData))
        using (HttpClient client = new HttpClient())
        {
            string signed = Encryption.Get();
            Assert.Matches(@"^\?t=\d+&n=\d+&s=[0-9a-f]{32}$", signed);
            Assert.True(client.GetAsync(server.BaseUrl + "/effect/targetImage" + signed).Result.IsSuccessStatusCode);
            // Swapping the last hex digit between 0 and 1 makes sure the signature differs, and
            // the server must reject it with 403.
            string forged = signed.Substring(0, signed.Length - 1) + (signed.EndsWith("0") ? "1" : "0");
            Assert.Equal(403, (int)client.GetAsync(server.BaseUrl + "/effect/targetImage" + forged).Result.StatusCode);
        }
    }

    [Fact]
    public void UIPathDefines_MapsEveryScreenToItsFolderAndClass()
    {
        TestKit.FreshEngine();
        foreach (EnumUIType type in Enum.GetValues(typeof(EnumUIType)))
        {
            if (type == EnumUIType.None) continue;
            // The folder is the name before the first underscore minus its first two letters: a
            // name like UiTips_SystemTwo would give Tips and the path Ui/Tips/UiTips_SystemTwo.
            string folder = type.ToString().Split('_')[0].Substring(2);
            Assert.Equal("Ui/" + folder + "/" + type, UIPathDefines.Instance.GetPrefabPathByType(type));
            Assert.Equal(type.ToString(), UIPathDefines.GetUIScriptByType(type).Name);
            // Each screen's script class carries the enum value's name and derives from BaseUI.
            Assert.True(typeof(BaseUI).IsAssignableFrom(UIPathDefines.GetUIScriptByType(type)));
        }
        Assert.Null(UIPathDefines.Instance.GetPrefabPathByType(EnumUIType.None));
    }
}
