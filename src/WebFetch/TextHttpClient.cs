/*
 * Fetches a URL's body as text over HTTP GET or form-encoded POST and returns it wrapped in a
 * ModelBase. Label holds either the body or an error message, and Position becomes 1 only after
 * the body was read. Both request methods apply the shared public settings (timeout, user agent,
 * optional proxy) and then pick a decoding: the override encoding if set, otherwise one derived
 * from the response charset. Exceptions raised inside their try blocks become Label text instead
 * of propagating. The static helpers each wrap one framework call behind object-typed parameters
 * and cast inside.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace WebFetch
{
public partial class TextHttpClient
{
/// <summary>
/// When non-null, decodes every response whatever its charset, and in Post also encodes the request
/// body.
/// </summary>
public Encoding OverrideEncoding;
/// <summary>
/// Milliseconds, as WebRequest.Timeout expects; the constructors set 60000, which is one minute.
/// </summary>
public int Timeout;
public string UserAgent;
/// <summary>
/// An empty host means no proxy is set on the request, and ProxyPort is read only when the host is
/// non-empty.
/// </summary>
public string ProxyHost;
public int ProxyPort;

public TextHttpClient()
{
Timeout=60000;
UserAgent="";
ProxyHost="";
ProxyPort=8080;
}
public TextHttpClient(Encoding encoding)
{
Timeout=60000;
UserAgent="";
ProxyHost="";
ProxyPort=8080;
OverrideEncoding=encoding;
}
/// <summary>
/// A blank or whitespace url returns Label empty and Position 0 without sending any request.
/// </summary>
public App.Models.ModelBase Get(string url)
{
App.Models.ModelBase result=new App.Models.ModelBase();
result.Label="";
result.Position=0;
if(AreEqual(TrimText(url),"")){
return result;
}
HttpWebRequest request=(HttpWebRequest)CreateRequest(url);
SetTimeout(request,Timeout);
SetUserAgent(request,UserAgent);
SetMethod(request,"GET");
if(IsNotEqual(ProxyHost,"")){SetProxy(request,new WebProxy(ProxyHost,ProxyPort));
}
try{using(HttpWebResponse response=(HttpWebResponse)GetResponse(request)){
object responseStream=GetResponseStream(response);
// An empty charset, or one longer than three characters that starts with iso (for example
// iso-8859-1), falls back to Encoding.Default. Any other value, such as utf-8 or gbk, is looked up
// by name using the response's original casing.
Encoding encoding;if(OverrideEncoding==null){
string charset=((string)GetCharacterSet(response)??"").ToLower();
if(charset==""){
encoding=(Encoding)GetDefaultEncoding();
}else if(GetLength(charset)>3){
if(AreEqual(charset.Substring(0,3),"iso")){encoding=(Encoding)GetDefaultEncoding();
}else{encoding=(Encoding)GetEncodingByName(response.CharacterSet);
}}else{encoding=(Encoding)GetEncodingByName(GetCharacterSet(response));
}}else{encoding=OverrideEncoding;
}StreamReader reader=new StreamReader((Stream)responseStream,encoding);
result.Label=(string)ReadToEnd(reader);
reader.Close();
// Set only after the whole body was read, so any earlier failure leaves it at 0.
result.Position=1;
}}
catch(Exception ex){result.Label=(string)ConcatText("错误:",GetMessage(ex));
}
// On failure Label holds a fixed prefix plus the exception message, for example from the
// WebException that GetResponse throws on an error status.
return result;
}
public App.Models.ModelBase Post(string url,string postData){App.Models.ModelBase result=new App.Models.ModelBase();
result.Label="";
result.Position=0;
if(AreEqual(TrimText(url),"")){
return result;
}
try{
// ContentLength must equal this byte count before the request stream is opened and written.
byte[] data=(byte[])GetBytes(OverrideEncoding,postData);
HttpWebRequest request=(HttpWebRequest)CreateRequest(url);
SetMethod(request,"POST");
SetContentType(request,"application/x-www-form-urlencoded");
request.ContentLength=data.Length;
SetTimeout(request,Timeout);
SetUserAgent(request,UserAgent);
if(IsNotEqual(ProxyHost,"")){SetProxy(request,new WebProxy(ProxyHost,ProxyPort));
}
// Failures while encoding or sending reach the outer catch, and failures while reading the
// response reach the inner one; both yield a prefixed message.
using(Stream requestStream=request.GetRequestStream()){
requestStream.Write(data,0,data.Length);
requestStream.Close();}
try{
using(HttpWebResponse response=(HttpWebResponse)request.GetResponse()){
object responseStream=GetResponseStream(response);
Encoding encoding;
// Same charset rule as in Get.
if(OverrideEncoding==null){string charset=(response.CharacterSet??"").ToLower();
if(AreEqual(charset,"")){
encoding=(Encoding)GetDefaultEncoding();
}else if(GetLength(charset)>3){if(AreEqual(charset.Substring(0,3),"iso")){
encoding=(Encoding)GetDefaultEncoding();
}else{encoding=(Encoding)GetEncodingByName(GetCharacterSet(response));}}else{
encoding=(Encoding)GetEncodingByName(GetCharacterSet(response));}
}else{
encoding=OverrideEncoding;
}StreamReader reader=new StreamReader((Stream)responseStream,encoding);result.Label=(string)ReadToEnd(reader);
reader.Close();
result.Position=1;
}}catch
(Exception ex){result.Label=(string)ConcatText("错误：",GetMessage(ex));
}}catch
(Exception ex){result.Label="错误："+(string)GetMessage(ex);}
return result;
}
internal static bool AlwaysTrue()
{
return true;
}
internal static bool AlwaysFalse()
{
return false;
}
/// <summary>
/// Helpers cast their object arguments to the expected types, so a wrongly typed argument throws
/// InvalidCastException.
/// </summary>
internal static object TrimText(object s)
{
return (((string)s).Trim());
}
internal static bool AreEqual(object s,object ad)
{
return (string)s==(string)ad;
}
internal static object CreateRequest(object s)
{
return WebRequest.Create((string)s);
}
internal static void SetTimeout(object s,int ad){((WebRequest)s).Timeout=(ad);
}
internal static void SetUserAgent(object s,object ad)
{
((HttpWebRequest)s).UserAgent=(string)ad;
}
internal static void SetMethod(object s,object ad){
((WebRequest)s).Method=(string)ad;}
internal static bool IsNotEqual(object s,object ad){
return ((string)s!=(string)ad);
}
internal static void SetProxy(object s,object ad)
{
((WebRequest)s).Proxy=(IWebProxy)ad;
}
internal static object GetResponse(object s)
{
return ((WebRequest)s).GetResponse();}
internal static object GetResponseStream(object s)
{
return ((WebResponse)s).GetResponseStream();
}
internal static object GetCharacterSet(object s)
{
return ((HttpWebResponse)s).CharacterSet;}
internal static int GetLength(object s)
{
return ((string)s).Length;}
/// <summary>
/// On .NET Framework this is the system ANSI code page, while on .NET Core and later it is UTF-8.
/// </summary>
internal static object GetDefaultEncoding()
{
return Encoding.Default;}
internal static object GetEncodingByName(object s)
{
return Encoding.GetEncoding((string)s);}
internal static object ReadToEnd(object s)
{
return ((TextReader)s).ReadToEnd();
}
internal static object GetMessage(object s)
{
return ((Exception)s).Message;}
internal static object ConcatText(object s,object ad)
{
return (string)s+(string)ad;}
internal static object GetBytes(object s,object ad)
{
return ((Encoding)s).GetBytes((string)ad);}
internal static void SetContentType(object s,object ad)
{
((WebRequest)s).ContentType=(string)ad;
}
}
}
