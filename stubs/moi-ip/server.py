#!/usr/bin/env python3
"""Stand-in for the moi-ip.ru page that Room reads (Core.Internet, Core.getDataFromNet).

Not that site: a small local server, on 127.0.0.1 port 80 by default, that answers every GET
with a page in the form that getDataFromNet parses, computed from the request itself:
  Ваш IP     - the caller's address, from the connection;
  Proxy      - the X-Forwarded-For (else Via) header, else "&mdash;";
  Провайдер  - the reverse-DNS name of the caller's address;
  Страна     - what can be told of the address without a geo database.
The page is encoded in windows-1251. /etc/hosts points moi-ip.ru at this machine
("127.0.0.1 moi-ip.ru"). Usage: python3 server.py [port]
"""
import ipaddress
import socket
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

LEAD = " " * 24 + "\t\t"


def provider(addr):
    try:
        return socket.gethostbyaddr(addr)[0]
    except OSError:
        return "(unknown)"


def country(addr):
    ip = ipaddress.ip_address(addr)
    if ip.is_loopback:
        return "loopback (this machine)"
    if ip.is_private:
        return "private network"
    return "public address, country unknown"


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        addr = self.client_address[0]
        proxy = self.headers.get("X-Forwarded-For") or self.headers.get("Via") or "&mdash;"
        lines = [
            "<html><head><title>moi-ip (stand-in)</title></head><body><table>",
            "                    <tr>",
            LEAD + '<td class="f-left">Ваш IP</td>',
            LEAD + '<td class="f-right"><span>%s</span></td>' % addr,
            "                    </tr><tr>",
            LEAD + '<td class="f-left-noop">Proxy</td>',
            LEAD + '<td class="f-right"><span class="black">%s</span></td>' % proxy,
            "                    </tr><tr>",
            LEAD + '<td class="f-left-noop">Провайдер</td>',
            LEAD + '<td class="f-right"><span class="black">%s</span></td>' % provider(addr),
            "                    </tr><tr>",
            LEAD + '<td class="f-left-noop">Страна</td>',
            LEAD + "<!-- country -->",
            LEAD + '<td class="f-right"><span class="black">%s</span></td>' % country(addr),
            "                    </tr>",
            "</table></body></html>",
        ]
        body = "\r\n".join(lines).encode("windows-1251", "replace")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=windows-1251")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 80
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
