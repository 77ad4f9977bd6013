#!/usr/bin/env python3
"""Stand-in for SQL Server, not the real server: a small TDS 7.4 server (clear text, SQL
login not checked) that hands the SQL to SQLite, one SQLite file a database in --data,
created when first used. BACKUP DATABASE <db> TO DISK = <path> writes a copy of that
database's file at <path>, relative to --root (the folder the program runs in).
--load DB=FILE runs a script in DB at start."""
import argparse, os, re, socketserver, sqlite3, struct

args = None
BACKUP = re.compile(r"^\s*BACKUP\s+DATABASE\s+(\S+)\s+TO\s+DISK\s*=\s*(.+?)\s*;?\s*$", re.I | re.S)
COLLATION = b"\x09\x04\xd0\x00\x34"
PACKET_SIZE = 4096


def db_file(name):
    return os.path.join(args.data, name.lower() + ".db")


def open_db(name):
    return sqlite3.connect(db_file(name), timeout=30, isolation_level=None)


def statements(sql):
    out, cur = [], ""
    for ch in sql:
        cur += ch
        if ch == ";" and sqlite3.complete_statement(cur):
            out.append(cur)
            cur = ""
    if cur.strip():
        out.append(cur)
    return out


def b_varchar(s):
    data = s.encode("utf-16-le")
    return bytes([len(data) // 2]) + data


def us_varchar(s):
    data = s.encode("utf-16-le")
    return struct.pack("<H", len(data) // 2) + data


def done(token, status, count=None):
    if count is not None and count >= 0:
        status |= 0x10
    return struct.pack("<BHHQ", token, status, 0, max(count or 0, 0))


def error(message):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("stand-in") + b_varchar("") + struct.pack("<i", 1)
    return b"\xaa" + struct.pack("<H", len(body)) + body


def result_set(cursor):
    out = b"\x81" + struct.pack("<H", len(cursor.description))
    for col in cursor.description:
        out += struct.pack("<IH", 0, 1) + b"\xe7" + struct.pack("<H", 8000) + COLLATION + b_varchar(col[0])
    rows = 0
    for row in cursor:
        out += b"\xd1"
        for value in row:
            if value is None:
                out += b"\xff\xff"
            else:
                data = str(value).encode("utf-16-le")
                out += struct.pack("<H", len(data)) + data
        rows += 1
    return out, rows


def backup(sql, params):
    m = BACKUP.match(sql)
    name, path = [params[t[1:]] if t.startswith("@") else t.strip("[]'") for t in m.groups()]
    if not os.path.exists(db_file(name)):
        raise sqlite3.OperationalError("Database '%s' does not exist." % name)
    target = os.path.join(args.root, path)
    src, dst = sqlite3.connect(db_file(name)), sqlite3.connect(target)
    src.backup(dst)
    src.close()
    dst.close()


def execute(con, sql, params, last_token):
    """Runs a batch; returns its tokens, one result set or count a statement."""
    out = b""
    parts = statements(sql)
    for i, stmt in enumerate(parts):
        more = 0x01 if i < len(parts) - 1 else 0
        try:
            if BACKUP.match(stmt):
                backup(stmt, params)
                out += done(last_token, more)
                continue
            cursor = con.execute(stmt, params)
            if cursor.description:
                data, rows = result_set(cursor)
                out += data + done(last_token, more, rows)
            else:
                out += done(last_token, more, cursor.rowcount)
        except Exception as e:
            return out + error(str(e)) + done(last_token, 0x02)
    return out or done(last_token, 0)


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))


def rpc(data):
    """sp_executesql: returns the statement and its named parameters."""
    r = Reader(data)
    r.take(r.unpack("<I")[0] - 4)
    if r.unpack("<H")[0] == 0xFFFF:
        r.take(2)
    else:
        r.pos -= 2
        r.take(r.unpack("<H")[0] * 2)
    r.take(2)
    values = []
    while r.pos < len(r.data):
        name = r.take(r.unpack("<B")[0] * 2).decode("utf-16-le")
        r.take(1)
        kind = r.unpack("<B")[0]
        if kind == 0x26:
            r.take(1)
            size = r.unpack("<B")[0]
            value = int.from_bytes(r.take(size), "little", signed=True) if size else None
        elif kind == 0xE7:
            maxlen = r.unpack("<H")[0]
            r.take(5)
            if maxlen == 0xFFFF:
                total = r.unpack("<Q")[0]
                chunks = b""
                while total != 0xFFFFFFFFFFFFFFFF:
                    size = r.unpack("<I")[0]
                    if size == 0:
                        break
                    chunks += r.take(size)
                value = None if total == 0xFFFFFFFFFFFFFFFF else chunks.decode("utf-16-le")
            else:
                size = r.unpack("<H")[0]
                value = None if size == 0xFFFF else r.take(size).decode("utf-16-le")
        else:
            raise ValueError("parameter type 0x%02x is not served by this stand-in" % kind)
        values.append((name.lstrip("@"), value))
    return values[0][1], dict(values[2:])


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        data, kind = b"", None
        while True:
            header = self.recv(8)
            if not header:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            data += self.recv(length - 8)
            if status & 0x01:
                return kind, data

    def recv(self, n):
        data = b""
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                return b""
            data += chunk
        return data

    def send(self, payload):
        size = PACKET_SIZE - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            last = 0x01 if i == len(chunks) - 1 else 0
            self.request.sendall(struct.pack(">BBHHBB", 0x04, last, len(chunk) + 8, 0, i + 1, 0) + chunk)

    def handle(self):
        con = None
        while True:
            kind, data = self.read_message()
            if kind is None:
                break
            if kind == 0x12:
                options = [(0, b"\x0f\x00\x07\xd0\x00\x00"), (1, b"\x02")]
                offset = len(options) * 5 + 1
                head, body = b"", b""
                for token, value in options:
                    head += struct.pack(">BHH", token, offset + len(body), len(value))
                    body += value
                self.send(head + b"\xff" + body)
            elif kind == 0x10:
                offset, length = struct.unpack("<HH", data[68:72])
                database = data[offset:offset + length * 2].decode("utf-16-le") or "master"
                con = open_db(database)
                env = b"\x01" + b_varchar(database) + b_varchar("master")
                size = b"\x04" + b_varchar(str(PACKET_SIZE)) + b_varchar(str(PACKET_SIZE))
                collation = b"\x07\x05" + COLLATION + b"\x00"
                ack = b"\x01" + bytes.fromhex("74000004") + b_varchar("Microsoft SQL Server") + b"\x0f\x00\x07\xd0"
                self.send(b"\xe3" + struct.pack("<H", len(env)) + env + b"\xe3" + struct.pack("<H", len(size)) + size
                          + b"\xe3" + struct.pack("<H", len(collation)) + collation
                          + b"\xad" + struct.pack("<H", len(ack)) + ack + done(0xFD, 0))
            elif kind == 0x01:
                skip = struct.unpack("<I", data[:4])[0]
                self.send(execute(con, data[skip:].decode("utf-16-le"), {}, 0xFD))
            elif kind == 0x03:
                try:
                    sql, params = rpc(data)
                    out = execute(con, sql, params, 0xFF)
                except Exception as e:
                    out = error(str(e))
                self.send(out + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0))
            elif kind == 0x06:
                self.send(done(0xFD, 0x20))
        if con:
            con.close()


def main():
    global args
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=11433)
    parser.add_argument("--data", default="sqldata")
    parser.add_argument("--root", default=".")
    parser.add_argument("--load", action="append", default=[], help="DB=FILE")
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    for item in args.load:
        name, path = item.split("=", 1)
        with open(path) as f:
            open_db(name).executescript(f.read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.serve_forever()


if __name__ == "__main__":
    main()
