/*
 * Tests the JSON value tree and its two writers. JsonTextWriter emits compact text, and
 * IndentingWriter emits the same structure on tab-indented lines. A tree of JsonObject and
 * JsonArray nodes writes itself through the writer's begin, name, value and end calls. The writer
 * tracks which call may come next and throws InvalidOperationException on a misplaced call. The
 * value-type tests cover several rules: equality only between nodes of the same kind,
 * culture-independent number text, shared instances for booleans and the empty string, and casts
 * that turn JsonNull and null into a null reference.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Json.Arrays;
using Json.Conversion;
using Json.Indenting;
using Json.Numbers;
using Json.Text;
using Json.Types;
using Json.Values;
using JsonModels;
using Xunit;

public class JsonTests
{
    /// <summary>
    /// Builds {"a":1,"b":[true,null,"x/y"],"c":{}}, with a scalar, an array and an empty object, so
    /// both writers show each container case.
    /// </summary>
    static JsonObject SmallTree()
    {
        var list = new JsonArray();
        list.AddBoolean(true);
        list.Add(JsonNull.Instance);
        list.AddString("x/y");
        var tree = new JsonObject();
        tree.AddInt("a", 1);
        tree.Add("b", list);
        tree.Add("c", new JsonObject());
        return tree;
    }

    [Fact]
    public void TreeWritesCompactText()
    {
        var list = new JsonArray();
        list.AddByte(1); list.AddSByte(-2); list.AddShort(3); list.AddUShort(4); list.AddInt(5);
        list.AddUInt(6); list.AddLong(-7); list.AddULong(8); list.AddDouble(0.25);
        list.AddString("q\"b\\s/\n\t\u00e9"); list.AddString(null);
        list.AddBoolean(true); list.AddBoolean(false); list.Add(JsonNull.Instance);
        var tree = new JsonObject();
        tree.AddByte("by", 1); tree.AddSByte("sb", -1); tree.AddShort("sh", -300); tree.AddUShort("us", 300);
        tree.AddInt("in", 70000); tree.AddUInt("ui", 4000000000); tree.AddLong("lo", -5000000000);
        tree.AddULong("ul", 6000000000); tree.AddDouble("do", -1.5); tree.AddBool("bo", false);
        tree.AddString("st", "a/b"); tree.AddString("em", ""); tree.Add("ar", list);
        var w = new JsonTextWriter();
        tree.Write(w);
        Assert.Equal("{\"by\":1,\"sb\":-1,\"sh\":-300,\"us\":300,\"in\":70000,\"ui\":4000000000,\"lo\":-5000000000,"
            + "\"ul\":6000000000,\"do\":-1.5,\"bo\":false,\"st\":\"a\\/b\",\"em\":\"\",\"ar\":[1,-2,3,4,5,6,-7,8,0.25,"
            + "\"q\\\"b\\\\s\\/\\n\\t\\u00E9\",\"\",true,false,null]}", w.ToString());

        w = new JsonTextWriter();
        SmallTree().Write(w);
        Assert.Equal("{\"a\":1,\"b\":[true,null,\"x\\/y\"],\"c\":{}}", w.ToString());
    }

    [Fact]
    public void TreeWritesIndentedText()
    {
        var w = new IndentingWriter();
        SmallTree().Write(w);
        // A container that follows a name starts on its own line at the name's indent, and the
        // empty object c prints its braces on separate lines.
        var expected = "{\n\t\"a\": 1,\n\t\"b\":\n\t[\n\t\ttrue,\n\t\tnull,\n\t\t\"x\\/y\"\n\t],\n\t\"c\":\n\t{\n\t}\n}";
        // The writer ends lines with Environment.NewLine, so the expected text is converted from
        // \n.
        Assert.Equal(expected.Replace("\n", Environment.NewLine), w.ToString());
    }

    /// <summary>
    /// Replays a space-separated script of writer calls: braces and brackets open and close
    /// containers, "n" writes the name "k", and any other token is written as a string value.
    /// </summary>
    static void Play(JsonTextWriter w, string calls)
    {
        foreach (var c in calls.Split(' '))
        {
            switch (c)
            {
                case "{": w.WriteBeginObject(); break;
                case "}": w.WriteEndObject(); break;
                case "[": w.WriteBeginArray(); break;
                case "]": w.WriteEndArray(); break;
                case "n": w.WriteName("k"); break;
                default: w.WriteValue(c); break;
            }
        }
    }

    // Each case ends in the call that must fail; the others before it are valid.
    [Theory]
    [InlineData("{ 1")]          // value right after '{' (table: invalid)
    [InlineData("{ n 1 2")]      // value after a value in an object (name check in PreWrite)
    [InlineData("[ 1 n")]        // a name in an array (needs an object)
    [InlineData("{ n 1 ]")]      // end that doesn't match (needs an array)
    [InlineData("[ ] [")]        // a second top-level value (needs a container)
    public void InvalidSequenceThrows(string calls)
    {
        var w = new JsonTextWriter();
        // Everything before the last space is the valid prefix, and the last token is replayed
        // alone.
        var i = calls.LastIndexOf(' ');
        if (i > 0) Play(w, calls.Substring(0, i));
        var before = w.ToString();
        var e = Assert.Throws<InvalidOperationException>(() => Play(w, calls.Substring(i + 1)));
        Assert.StartsWith("Attempted state transition", e.Message);
        // The failed call must leave the output unchanged, so the check runs before anything is
        // written.
        Assert.Equal(before, w.ToString());
    }

    [Fact]
    public void CloseEndsWritingAndOnlyDisposesOwnWriter()
    {
        var w = new JsonTextWriter();
        w.WriteBeginArray();
        w.Close();
        Assert.Throws<ObjectDisposedException>(() => w.WriteValue("1"));
        // After Close even ToString throws, so the text must be read before closing.
        Assert.Throws<ObjectDisposedException>(() => w.ToString());

        var own = new StringWriter();
        // A true second argument hands the StringWriter to the JSON writer, so Close disposes it;
        // with false, as below, it stays writable.
        new JsonTextWriter(own, true).Close();
        Assert.Throws<ObjectDisposedException>(() => own.Write('x'));
        var given = new StringWriter();
        new IndentingWriter(given, false).Close();
        given.Write('x');
        Assert.Equal("x", given.ToString());
    }

    [Fact]
    public void StringRules()
    {
        JsonString a = "abc", b = "abc";
        // Each conversion from string makes a new node, yet == and Equals compare the text.
        Assert.NotSame(a, b);
        Assert.True(a == b);
        Assert.True(a.Equals((object)b));
        // Equals(object) is true only for another JsonString, while the Equals(string) overload
        // compares with raw text.
        Assert.False(a.Equals((object)"abc"));
        Assert.True(a.Equals("abc"));
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.True(a.CompareTo("abd") < 0);
        // A null argument sorts before any string, so CompareTo returns 1.
        Assert.Equal(1, a.CompareTo((ComparableValues.IStringValue)null));
        Assert.Equal("\"\\u0007a\\u0000\"", JsonString.QuoteAndEscape("\aa\0"));
        // An empty string converts to the shared Empty instance, while a null string or JsonNull
        // converts to null.
        Assert.Same(JsonString.Empty, (JsonString)"");
        Assert.Null((JsonString)(string)null);
        Assert.Null((JsonString)JsonNull.Instance);
        Assert.Null((string)(JsonString)null);
    }

    [Fact]
    public void DoubleRules()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        // German culture uses a decimal comma, so the expected "2.5" shows that ToString and Write
        // ignore the current culture. The finally block restores the culture for later tests on
        // this thread.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            JsonDouble d = 2.5;
            Assert.Equal("2.5", d.ToString());
            var w = new JsonTextWriter();
            d.Write(w);
            Assert.Equal("2.5", w.ToString());
        }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        // Nodes built from an int, a long or a double compare by value, but none equals a raw
        // double.
        Assert.True(new JsonDouble(3) == new JsonDouble(3.0));
        Assert.True(new JsonDouble(3).Equals((object)new JsonDouble(3L)));
        Assert.False(new JsonDouble(3).Equals((object)3.0));
        JsonDouble nan = double.NaN;
        // NaN follows IEEE rules and is unequal to itself.
        Assert.False(nan == new JsonDouble(double.NaN));
        Assert.True(new JsonDouble(1).CompareTo(2.0) < 0);
        Assert.Equal(1, new JsonDouble(1).CompareTo((DoubleValues.IDoubleValue)null));
        // The cast to int drops the fraction, so 3.9 gives 3, and it throws ArgumentNullException
        // on a null node.
        Assert.Equal(3, (int)new JsonDouble(3.9));
        Assert.Throws<ArgumentNullException>(() => (int)(JsonDouble)null);
        Assert.Null((JsonDouble)JsonNull.Instance);
    }

    [Fact]
    public void BooleanRules()
    {
        // true and false map onto the two shared instances True and False.
        Assert.Same(JsonBoolean.True, (JsonBoolean)true);
        Assert.Same(JsonBoolean.False, JsonBoolean.FromBool(false));
        Assert.True((bool)JsonBoolean.True);
        Assert.Throws<ArgumentNullException>(() => (bool)(JsonBoolean)null);
        Assert.True(JsonBoolean.False.Equals(false));
        // As with the other nodes, Equals(object) rejects a raw bool while the typed overload
        // accepts it.
        Assert.False(JsonBoolean.True.Equals((object)true));
        Assert.True(JsonBoolean.True != JsonBoolean.False);
        Assert.Null((JsonBoolean)JsonNull.Instance);
        Assert.Equal("false", JsonBoolean.False.ToString());
    }

    [Fact]
    public void NullRules()
    {
        Assert.True(JsonNull.Instance.Equals((object)JsonNull.Instance));
        Assert.False(JsonNull.Instance.Equals((object)null));
        Assert.Equal("null", JsonNull.Instance.ToString());
        // AsNonNull turns JsonNull into null and returns any other node as the same reference.
        Assert.Null(JsonNull.AsNonNull<JsonString>(JsonNull.Instance));
        JsonString s = "x";
        Assert.Same(s, JsonNull.AsNonNull<JsonString>(s));
        Assert.Null((JsonArray)JsonNull.Instance);
        Assert.Null((JsonObject)JsonNull.Instance);
    }
}
