#!/usr/bin/env python3
"""Makes the packaged Platform configuration (Configuration.zip) from its readable source.

usage: make.py SOURCE.json SERVER ZIP
The source is one JSON object (dictionaries, lists, strings, whole numbers, true/false); "{server}"
in its strings stands for the content server's address (http://127.0.0.1:PORT). The zip holds the
same configuration for the market en-us and for the fallback market row, in the binary form
Platform's configuration loader reads: the magic 0xEDFEF8AB, version 1, a 16-byte hash, then the
items (0xFC, type 1 dictionary / 2 list / 3 string / 4 int32 / 5 bool, has-key flag, key, value).
"""
import hashlib, json, struct, sys, zipfile

def text(value):
    data = value.encode("utf-8")
    size, prefix = len(data), b""
    while size >= 0x80:
        prefix += bytes([size & 0x7F | 0x80])
        size >>= 7
    return prefix + bytes([size]) + data

def item(value, key=None):
    head = lambda kind: b"\xfc" + bytes([kind, key is not None]) + (text(key) if key is not None else b"")
    if isinstance(value, bool):
        return head(5) + bytes([value])
    if isinstance(value, int):
        return head(4) + struct.pack("<i", value)
    if isinstance(value, str):
        return head(3) + text(value)
    if isinstance(value, dict):
        return head(1) + struct.pack("<H", len(value)) + b"".join(item(v, k) for k, v in value.items())
    return head(2) + struct.pack("<H", len(value)) + b"".join(item(v) for v in value)

def main(source, server, target):
    with open(source, encoding="utf-8") as f:
        configuration = json.loads(f.read().replace("{server}", server))
    body = item(configuration)
    binary = struct.pack("<IB", 0xEDFEF8AB, 1) + hashlib.md5(body).digest() + body
    with zipfile.ZipFile(target, "w", zipfile.ZIP_DEFLATED) as archive:
        for market in ("en-us", "row"):
            info = zipfile.ZipInfo(market + ".abc", (2026, 1, 1, 0, 0, 0))
            info.compress_type = zipfile.ZIP_DEFLATED
            archive.writestr(info, binary)

if __name__ == "__main__":
    main(*sys.argv[1:])
