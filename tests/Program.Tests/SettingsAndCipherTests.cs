/*
 * Covers the settings store, the symmetric ciphers and hashes, the Base64 and base-N codecs, and
 * the product key check. XmlSettingsStore keeps sections and keys as nested elements under an
 * options root. It writes the file on each Set unless IsDirty is turned off, after which only Save
 * writes. The cipher tests round-trip mixed-script text in each mode and expect a failure text or
 * flag, not an exception, for a wrong key or bad input.
 */
using System;
using System.IO;
using System.Text;
using Base64Codec;
using BaseNumbering;
using CipherWrappers;
using Crypto;
using Encryption;
using Hashing;
using ProductKeys;
using XmlSettings;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void Settings_file_is_created_written_and_read_back()
    {
        using (var dir = new TempDir())
        {
            string path = dir.File("Soft_Sets.ini");
            var store = new XmlSettingsStore(path);
            // Constructing the store creates no file; the first Set does.
            Assert.False(File.Exists(path));
            store.SetString("App", "Name", "虚拟桌面");
            store.SetInt("App", "Skin", 7);
            store.SetBool("App", "Auto", true);
            store.SetDateTime("Run", "Last", new DateTime(2024, 3, 5, 14, 7, 9));

            string xml = File.ReadAllText(path);
            Assert.Contains("encoding=\"utf-8\"", xml);
            Assert.Contains("<options>", xml);
            // Dates are stored as yyyy-MM-dd HH:mm:ss text inside a section element holding a key
            // element.
            Assert.Contains("<Last>2024-03-05 14:07:09</Last>", xml);

            var again = new XmlSettingsStore(path);
            Assert.Equal("虚拟桌面", again.GetString("App", "Name"));
            Assert.Equal(7, again.GetInt("App", "Skin"));
            Assert.True(again.GetBool("App", "Auto"));
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 9), again.GetDateTime("Run", "Last"));

            // A file without an XML declaration still loads.
            File.WriteAllText(path, "<options><App><Name>li</Name></App></options>");
            Assert.Equal("li", new XmlSettingsStore(path).GetString("App", "Name"));
            // A comment before the root element is accepted, and a later Set keeps the values
            // already in the file.
            File.WriteAllText(path, "<!-- settings --><options><App><Name>li</Name></App></options>");
            new XmlSettingsStore(path).SetInt("App", "Skin", 3);
            Assert.Equal("li", new XmlSettingsStore(path).GetString("App", "Name"));
            Assert.Equal(3, new XmlSettingsStore(path).GetInt("App", "Skin"));
        }
    }

    [Fact]
    public void Missing_or_bad_values_give_the_defaults()
    {
        using (var dir = new TempDir())
        {
            var store = new XmlSettingsStore(dir.File("s.ini"));
            Assert.Equal("", store.GetString("A", "x"));
            Assert.Equal(0, store.GetInt("A", "x"));
            Assert.False(store.GetBool("A", "x"));
            // Missing keys give "", 0, false and a fixed default date.
            Assert.Equal(new DateTime(2000, 1, 1), store.GetDateTime("A", "x"));
            store.SetString("A", "x", "yes");
            // "yes" parses as neither a number, a bool nor a date, so each getter falls back to
            // its default.
            Assert.Equal(0, store.GetInt("A", "x"));
            Assert.False(store.GetBool("A", "x"));
            Assert.Equal(new DateTime(2000, 1, 1), store.GetDateTime("A", "x"));
        }
    }

    [Fact]
    public void RemoveValue_drops_only_that_key_and_waits_for_a_save()
    {
        using (var dir = new TempDir())
        {
            string path = dir.File("s.ini");
            var store = new XmlSettingsStore(path);
            store.SetString("A", "x", "1");
            store.SetString("A", "y", "2");
            store.RemoveValue("A", "x");
            // Removing a key or a section that does not exist is not an error.
            store.RemoveValue("A", "none");
            store.RemoveValue("B", "none");
            Assert.Equal("", store.GetString("A", "x"));
            Assert.Equal("2", store.GetString("A", "y"));
            // RemoveValue changes only the store in memory, and the file keeps the old value until
            // Save.
            Assert.Equal("1", new XmlSettingsStore(path).GetString("A", "x"));
            store.Save();
            Assert.Equal("", new XmlSettingsStore(path).GetString("A", "x"));
        }
    }

    [Fact]
    public void IsDirty_off_batches_writes_until_Save()
    {
        using (var dir = new TempDir())
        {
            string path = dir.File("s.ini");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><options />");
            var store = new XmlSettingsStore(path);
            store.IsDirty = false;
            store.SetInt("A", "n", 1);
            store.SetInt("A", "n", 2);
            // With IsDirty off, neither Set writes, so a fresh store does not see the key yet.
            Assert.Equal("", new XmlSettingsStore(path).GetString("A", "n"));
            store.Save();
            Assert.Equal(2, new XmlSettingsStore(path).GetInt("A", "n"));
            // Saving rewrites the declaration as utf-8 even though the file was loaded declaring
            // ISO-8859-1.
            Assert.Contains("encoding=\"utf-8\"", File.ReadAllText(path));
        }
    }
}

public class CipherTests
{
    const string Plain = "桌面 desktop 123";

    [Theory]
    [InlineData("DES")]
    [InlineData("RC2")]
    [InlineData("TY")]
    public void Encrypt_then_decrypt_gives_the_text_back(string mode)
    {
        var cipher = new SymmetricCipher();
        string enc = cipher.Encrypt(Plain, "oemcode", mode);
        Assert.NotEqual(Plain, enc);
        // The ciphertext must be valid Base64, or this call throws.
        Convert.FromBase64String(enc);
        Assert.Equal(Plain, cipher.Decrypt(enc, "oemcode", mode));
        // A wrong key gives this fixed text rather than an exception.
        Assert.Equal("解码错误", cipher.Decrypt(enc, "another", mode));
    }

    [Fact]
    public void Modes_differ_and_an_unknown_mode_gives_empty_text()
    {
        var cipher = new SymmetricCipher();
        string des = cipher.Encrypt(Plain, "k", "DES");
        // The mode name is case-insensitive, and encryption is repeatable: the same text, key and
        // mode give the same output.
        Assert.Equal(des, cipher.Encrypt(Plain, "k", "des"));
        Assert.NotEqual(des, cipher.Encrypt(Plain, "k", "TY"));
        Assert.NotEqual(des, cipher.Encrypt(Plain, "k", "RC2"));
        // AES is not a supported mode, so both directions return "".
        Assert.Equal("", cipher.Encrypt(Plain, "k", "AES"));
        Assert.Equal("", cipher.Decrypt(des, "k", "AES"));
    }

    [Fact]
    public void CipherFacade_wraps_TY_codec_and_hashes()
    {
        string enc = CipherFacade.CodecDefault(Plain, "key");
        // CodecDefault is TY encryption, and CodecWithKey reverses it.
        Assert.Equal(new SymmetricCipher().Encrypt(Plain, "key", "TY"), enc);
        Assert.Equal(Plain, CipherFacade.CodecWithKey(enc, "key"));
        Assert.Equal("解码错误", CipherFacade.CodecWithKey(enc, "other"));
        // CodecWithSalt and CodecWithIv form an encrypt and decrypt pair for the named mode.
        string rc2 = CipherFacade.CodecWithSalt(Plain, "key", "RC2");
        Assert.Equal(Plain, CipherFacade.CodecWithIv(rc2, "key", "RC2"));
    }

    [Theory]
    [InlineData("TY", "2b5a99f10c3352728465a76bf3d6a05f")]
    [InlineData("md5", "900150983cd24fb0d6963f7d28e17f72")]
    [InlineData("SHA1", "a9993e364706816aba3e25717850c26c9cd0d89d")]
    [InlineData("SHA256", "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
    [InlineData("SHA512", "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f")]
    [InlineData("CRC", "")]
    public void HashService_gives_known_digests_of_abc(string mode, string expected)
    {
        // The md5 and SHA rows are the standard digests of "abc" in lower-case hex, and CRC is not
        // a supported mode, so it gives "".
        Assert.Equal(expected, new HashService().Hash("abc", mode));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TextCipher_round_trips_and_reports_failure(bool rc2)
    {
        var c = new TextCipher();
        // Both decryptors share one signature, so the same checks run for DES and RC2.
        Func<string, string, Json.Strings.StringNode> dec = rc2 ? (Func<string, string, Json.Strings.StringNode>)c.DecryptRc2 : c.DecryptDes;
        string enc = rc2 ? c.EncryptRc2(Plain, "pw") : c.EncryptDes(Plain, "pw");

        var ok = dec(enc, "pw");
        Assert.True(ok.Succeeded);
        Assert.Equal("解密成功", ok.Description);
        Assert.Equal(Plain, ok.Text);

        var wrongKey = dec(enc, "px");
        Assert.False(wrongKey.Succeeded);
        Assert.Equal("解密失败", wrongKey.Description);
        // A failed decryption gives an empty Text, not null.
        Assert.Equal("", wrongKey.Text);

        // Five bytes are shorter than one cipher block, so decryption fails.
        var truncated = dec(Convert.ToBase64String(new byte[5]), "pw");
        Assert.False(truncated.Succeeded);
        Assert.Equal("解密失败", truncated.Description);

        // Input that is not Base64 reports failure instead of throwing.
        Assert.False(dec("not base64!", "pw").Succeeded);
    }

    [Fact]
    public void TextCipher_bytes_round_trip_through_ObjectNode()
    {
        var c = new TextCipher();
        // The bytes include 0 and the top values 250 to 255, so the round trip covers both ends of
        // the byte range.
        byte[] data = { 0, 1, 2, 250, 251, 252, 253, 254, 255 };
        var des = c.DecryptDesBytes(c.EncryptDesBytes(data, "pw"), "pw");
        Assert.True(des.Succeeded);
        Assert.Equal(data, (byte[])des.Value);
        var rc2 = c.DecryptRc2Bytes(c.EncryptRc2Bytes(data, "pw"), "pw");
        Assert.Equal(data, (byte[])rc2.Value);
        var bad = c.DecryptRc2Bytes(c.EncryptRc2Bytes(data, "pw"), "px");
        Assert.False(bad.Succeeded);
        Assert.Equal("解密失败", bad.Description);
        // A failed decryption leaves Value null.
        Assert.Null(bad.Value);
    }
}

public class CodecTests
{
    [Fact]
    public void TextBase64Codec_converts_both_ways()
    {
        var codec = new TextBase64Codec();
        // The default encoding is UTF-8: 你好 plus " a" is eight bytes (3 + 3 + 1 + 1), encoded as
        // twelve Base64 characters with one pad.
        Assert.Equal("5L2g5aW9IGE=", codec.TextToBase64("你好 a"));
        Assert.Equal("你好 a", codec.Base64ToText("5L2g5aW9IGE="));
        var utf16 = new TextBase64Codec(Encoding.Unicode);
        // Encoding.Unicode is UTF-16 little-endian, with two bytes for each character here.
        Assert.Equal("YE99WQ==", utf16.TextToBase64("你好"));
        Assert.Equal("你好", utf16.Base64ToText("YE99WQ=="));
        Assert.Throws<FormatException>(() => codec.Base64ToText("%%%"));
    }

    [Theory]
    [InlineData(0, 1296L, "100")]
    [InlineData(1, 62L * 62 + 36, "10A")]
    [InlineData(2, 123456789L, "21i3v9")]
    [InlineData(3, 5L, "101")]
    public void BaseNConverter_formats_and_parses_each_alphabet(int kind, long value, string text)
    {
        // Each row is a worked value. 1296 is 36², so the default converter writes "100" in base
        // 36. The true alphabet reads as base 62, writing 62²+36 as "10A" with A standing for 36.
        // The false alphabet is lower-case base 36: 123456789 = 2·36⁵ + 1·36⁴ + 18·36³ + 3·36² +
        // 31·36 + 9, which gives "21i3v9". An empty alphabet gives base 2, so 5 is "101".
        var conv = kind == 0 ? new BaseNConverter() : kind == 1 ? new BaseNConverter(true)
            : kind == 2 ? new BaseNConverter(false) : new BaseNConverter("");
        Assert.Equal(text, conv.FormatValue(value));
        // Parsing trims the surrounding spaces.
        Assert.Equal(value, conv.ParseValue(" " + text + " "));
    }

    [Fact]
    public void BaseNConverter_reads_unknown_characters_and_blank_as_zero()
    {
        var conv = new BaseNConverter("ab");
        // The values fit base 3 with the digits '0', 'a' and 'b': 19 = 2·9 + 0·3 + 1 gives "b0a".
        Assert.Equal("b0a", conv.FormatValue(2 * 9 + 1));
        // An unknown character such as '?' counts as digit 0, and a blank string parses to 0.
        Assert.Equal(2 * 9 + 1, conv.ParseValue("b?a"));
        Assert.Equal(0, conv.ParseValue("  "));
    }
}

public class ProductKeyTests
{
    const string Forged = "FD01-PRO-0100-CN-WEB-ZH-C0042-S0000001-ABCDEFGH-QRSTUVWX";

    [Fact]
    public void A_forged_ten_part_key_is_refused()
    {
        // Every key here is refused: the ten-part key, a key of three parts, and nine dashes,
        // which split into ten empty parts.
        Assert.False(new ProductKeyValidator().IsValid(Forged));
        Assert.False(new ProductKeyValidator().IsValid("FD01-PRO-0100"));
        Assert.False(new ProductKeyValidator().IsValid("---------"));
    }
}
