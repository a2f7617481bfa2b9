#!/usr/bin/env python3
"""Stand-in for the maker's web service (the site service under /site_service/), which can't be had here.

Standard library only. Start:   python3 stubs/site-service/site_service.py [PORT]   (default 8765, on 127.0.0.1)
  GET  soft_service.aspx?cz=check&rnd=R          -> "Rok" (server check token)
  GET  soft_update.aspx?cz=ver&pname=P&pver=V    -> <xr><P>..</P></xr> from catalogue.xml, or "no pname."
  GET  soft_data.aspx?pv=help&pn=X               -> help/X.xml (HelpForm's <n>/<f> tree), or "no help."
  GET  soft_data.aspx?pv=swf&meta=M&...          -> a small HTML page
  POST soft_update.aspx?cz=ret (body text=...)   -> appends the text to feedback.txt here, answers "ok"
  POST soft_update.aspx cz=snbind / snbindcheck  -> licence server: always refuses, "0|<reason>|"
                                                    (snbindcheck gets one field more, "0|<reason>||", as its
                                                    caller reads four fields)
  GET  /                                         -> a small home page (the site link of the OEM file)

Soft_Scob.ix (the OEM file the program reads beside its exe) is Soft_Scob.xml encrypted with the program's
own SymmetricCipher.Encrypt(xml, "oemcode", "DES") (AppInfo.UpdateChecker2.LoadConfig decodes it). It was made,
and is remade after editing Soft_Scob.xml (e.g. another port in <syssv>/<site>), with a throwaway program,
after `dotnet build Program.csproj`:
  cat > /tmp/oem.cs <<'CS'
  class Oem { static void Main(string[] a) { System.Console.Write(new Crypto.SymmetricCipher().Encrypt(
      System.IO.File.ReadAllText(a[0]), "oemcode", "DES")); } }
  CS
  mcs -r:bin/Debug/net48/Free_Desktop.exe -out:/tmp/oem.exe /tmp/oem.cs
  MONO_PATH=bin/Debug/net48 mono /tmp/oem.exe stubs/site-service/Soft_Scob.xml > stubs/site-service/Soft_Scob.ix
Run the program against it: copy Soft_Scob.ix beside bin/Debug/net48/Free_Desktop.exe.
"""
import html
import os
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


def catalogue_entry(pname):
    for entry in ET.parse(os.path.join(HERE, "catalogue.xml")).getroot():
        if entry.tag == pname:
            entry.tail = None
            return "<xr>" + ET.tostring(entry, encoding="unicode") + "</xr>"
    return "no pname."


def help_text(pn):
    path = os.path.join(HERE, "help", os.path.basename(pn) + ".xml")
    if not pn or not os.path.isfile(path):
        return "no help."
    with open(path, encoding="utf-8") as f:
        return f.read()


def page(title, q):
    rows = "".join("<li>%s: %s</li>" % (html.escape(k), html.escape(v[0])) for k, v in sorted(q.items()))
    return "<html><head><meta charset='utf-8'><title>%s</title></head><body><h3>%s</h3><ul>%s</ul>" \
           "<p>site-service stand-in</p></body></html>" % (html.escape(title), html.escape(title), rows)


class Handler(BaseHTTPRequestHandler):
    def reply(self, text, ctype="text/plain"):
        data = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", ctype + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlsplit(self.path)
        q = parse_qs(url.query)
        one = lambda k: q.get(k, [""])[0]
        name = url.path.rsplit("/", 1)[-1].lower()
        if url.path in ("/", "/index.html"):
            self.reply(page("虚拟桌面 (stand-in site)", {}), "text/html")
        elif name == "soft_service.aspx" and one("cz") == "check":
            self.reply(one("rnd") + "ok")
        elif name == "soft_update.aspx" and one("cz") == "ver":
            self.reply(catalogue_entry(one("pname")))
        elif name == "soft_data.aspx" and one("pv") == "help":
            self.reply(help_text(one("pn")))
        elif name == "soft_data.aspx" and one("pv") == "swf":
            self.reply(page(one("meta") or "swf", q), "text/html")
        else:
            self.send_error(404)

    def do_POST(self):
        url = urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        q = parse_qs(url.query)
        q.update(parse_qs(body))
        cz = q.get("cz", [""])[0]
        if url.path.rsplit("/", 1)[-1].lower() != "soft_update.aspx":
            self.send_error(404)
        elif cz == "ret":
            with open(os.path.join(HERE, "feedback.txt"), "a", encoding="utf-8") as f:
                f.write("%s %s type=%s: %s\n" % (q.get("pname", [""])[0], q.get("ver1", [""])[0],
                                                 q.get("type", [""])[0], q.get("text", [""])[0]))
            self.reply("ok")
        elif cz == "snbind":
            self.reply("0|激活服务器(本机替身)不接受任何激活.|")
        elif cz == "snbindcheck":
            self.reply("0|激活服务器(本机替身)不接受任何激活.||")
        else:
            self.send_error(404)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    print("site-service stand-in on http://127.0.0.1:%d/site_service/" % port, flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
