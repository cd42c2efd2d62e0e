"""Stand-in for SQL Server, for SqlClinet (GARTALIN.Client.Core) and the library's example.

It speaks the TDS protocol on 127.0.0.1 and runs the SQL on SQLite (Python 3's sqlite3) in one
database file. Only what SqlClinet's calls send is understood: PRELOGIN (it does not encrypt, so
connect with Encrypt=false), LOGIN7, SQL batches, RPC calls (sp_executesql, or a procedure by name)
and transaction requests (begin, commit, rollback). Results go back as column metadata, rows and
DONE with the row count; an SQLite error goes back as an error token, so the client throws
SqlException. Column types follow the declared ones (INT, BIGINT, NVARCHAR, DATETIME, BIT, FLOAT).
T-SQL that SQLite lacks: "output inserted.<column>" becomes RETURNING, "INT IDENTITY(1,1)" becomes
SQLite's INTEGER key, and "CREATE PROCEDURE <name> [parameters] AS <statement>" is kept in the
database and run by name with the parameters passed.

Usage: python3 stubs/tds_server.py <port> <database file>   (port 0 takes a free one; the first line printed names it)
"""
import datetime
import re
import socketserver
import sqlite3
import struct
import sys

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
PACKET_SIZE = 4096
EPOCH = datetime.datetime(1900, 1, 1)
DONE_MORE, DONE_ERROR, DONE_COUNT = 0x01, 0x02, 0x10
SELECT = 0xC1


class Typed:
    """A value read from a column with a declared type, with the TDS kind that type maps to."""

    def __init__(self, kind, value):
        self.kind, self.value = kind, value


for names, kind, convert in (
        (("INT", "INTEGER"), "int", int), (("BIGINT",), "bigint", int),
        (("NVARCHAR", "VARCHAR"), "nvarchar", lambda b: b.decode("utf-8")),
        (("DATETIME",), "datetime", lambda b: datetime.datetime.fromisoformat(b.decode())),
        (("BIT",), "bit", lambda b: int(b) != 0), (("FLOAT",), "float", float)):
    for name in names:
        sqlite3.register_converter(name, lambda b, kind=kind, convert=convert: Typed(kind, convert(b)))


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def env_change(kind, new, old):
    body = bytes([kind]) + new + old
    return b"\xE3" + struct.pack("<H", len(body)) + body


def done(status=0, count=None, curcmd=0, token=0xFD):
    if count is not None and count >= 0:
        status |= DONE_COUNT
    return bytes([token]) + struct.pack("<HHQ", status, curcmd, max(count or 0, 0))


def error_token(message):
    body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("tds_server") + b_varchar("") + struct.pack("<i", 1)
    return b"\xAA" + struct.pack("<H", len(body)) + body


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def unpack(self, fmt):
        value = struct.unpack_from(fmt, self.data, self.pos)
        self.pos += struct.calcsize(fmt)
        return value[0]

    def plp(self):
        if self.unpack("<Q") == 0xFFFFFFFFFFFFFFFF:
            return None
        chunks = []
        while True:
            n = self.unpack("<I")
            if n == 0:
                return b"".join(chunks)
            chunks.append(self.take(n))

    def value(self):
        """A TYPE_INFO and the value after it, as the Python value SQLite stores."""
        t = self.unpack("B")
        if t in (0x26, 0x68, 0x6D, 0x6F):  # INTN, BITN, FLTN, DATETIMN
            self.take(1)
            raw = self.take(self.unpack("B"))
            if not raw:
                return None
            if t == 0x26:
                return int.from_bytes(raw, "little", signed=True)
            if t == 0x68:
                return int(raw[0] != 0)
            if t == 0x6D:
                return struct.unpack("<d" if len(raw) == 8 else "<f", raw)[0]
            days, ticks = struct.unpack("<iI", raw)
            moment = EPOCH + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
            return moment.isoformat(" ", "milliseconds")
        if t in (0xE7, 0xA7, 0xA5):  # NVARCHAR, VARCHAR, VARBINARY
            size = self.unpack("<H")
            if t != 0xA5:
                self.take(5)
            if size == 0xFFFF:
                raw = self.plp()
            else:
                n = self.unpack("<H")
                raw = None if n == 0xFFFF else self.take(n)
            if raw is None or t == 0xA5:
                return raw
            return raw.decode("utf-16-le" if t == 0xE7 else "latin-1")
        if t in (0x6A, 0x6C):  # DECIMALN, NUMERICN
            self.take(2)
            scale = self.unpack("B")
            raw = self.take(self.unpack("B"))
            if not raw:
                return None
            return (1 if raw[0] else -1) * int.from_bytes(raw[1:], "little") / 10 ** scale
        raise sqlite3.NotSupportedError("parameter type 0x%02X is not supported" % t)


def column_kind(values):
    kind = "nvarchar"
    for v in values:
        if isinstance(v, Typed):
            return v.kind
        if isinstance(v, float):
            return "float"
        if isinstance(v, int):
            kind = "int" if kind != "bigint" and -2 ** 31 <= v < 2 ** 31 else "bigint"
        elif isinstance(v, bytes):
            return "varbinary"
    return kind


TYPE_INFO = {"int": b"\x26\x04", "bigint": b"\x26\x08", "bit": b"\x68\x01", "float": b"\x6D\x08",
             "datetime": b"\x6F\x08", "nvarchar": b"\xE7\xFF\xFF" + COLLATION, "varbinary": b"\xA5\xFF\xFF"}


def encode(kind, v):
    if isinstance(v, Typed):
        v = v.value
    if v is None:
        return b"\xFF" * 8 if kind in ("nvarchar", "varbinary") else b"\x00"
    if kind in ("int", "bigint"):
        return bytes([4 if kind == "int" else 8]) + struct.pack("<i" if kind == "int" else "<q", v)
    if kind == "bit":
        return b"\x01" + bytes([1 if v else 0])
    if kind == "float":
        return b"\x08" + struct.pack("<d", v)
    if kind == "datetime":
        delta = v - EPOCH
        return b"\x08" + struct.pack("<iI", delta.days, round((delta.seconds + delta.microseconds / 1e6) * 300))
    raw = v if kind == "varbinary" else str(v).encode("utf-16-le")
    return struct.pack("<Q", len(raw)) + (struct.pack("<I", len(raw)) + raw if raw else b"") + b"\x00" * 4


def result_set(names, rows):
    kinds = [column_kind([row[i] for row in rows]) for i in range(len(names))]
    out = b"\x81" + struct.pack("<H", len(names))
    for name, kind in zip(names, kinds):
        out += struct.pack("<IH", 0, 1) + TYPE_INFO[kind] + b_varchar(name)
    for row in rows:
        out += b"\xD1" + b"".join(encode(kind, v) for kind, v in zip(kinds, row))
    return out


def split_statements(sql):
    statements, buf = [], ""
    for piece in sql.split(";"):
        buf += piece + ";"
        if sqlite3.complete_statement(buf):
            if buf.strip(" ;\r\n\t"):
                statements.append(buf)
            buf = ""
    if buf.strip(" ;\r\n\t"):
        statements.append(buf)
    return statements


def to_sqlite(statement):
    statement = re.sub(r"(?i)\bINT(EGER)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", statement)
    output = re.search(r"(?i)\s+output\s+inserted\.(\w+)", statement)
    if output:
        statement = statement[:output.start()] + statement[output.end():]
        statement = statement.rstrip().rstrip(";") + " RETURNING " + output.group(1)
    return statement


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        self.db = sqlite3.connect(self.server.db_file, timeout=10, isolation_level=None,
                                  detect_types=sqlite3.PARSE_DECLTYPES, check_same_thread=False)
        try:
            while True:
                ptype, data = self.read_message()
                if ptype is None:
                    break
                if ptype == 0x12:
                    self.send(self.prelogin())
                elif ptype == 0x10:
                    login = b"\x01\x74\x00\x00\x04" + b_varchar("Microsoft SQL Server") + bytes([15, 0, 7, 0xD0])
                    self.send(b"\xAD" + struct.pack("<H", len(login)) + login
                              + env_change(4, b_varchar(str(PACKET_SIZE)), b_varchar(str(PACKET_SIZE)))
                              + env_change(7, bytes([5]) + COLLATION, b"\x00") + done())
                elif ptype == 0x01:
                    reader = Reader(data)
                    reader.take(reader.unpack("<I") - 4)  # ALL_HEADERS
                    self.send(self.run(data[reader.pos:].decode("utf-16-le"), {}, 0xFD))
                elif ptype == 0x03:
                    self.send(self.rpc(Reader(data)))
                elif ptype == 0x0E:
                    self.send(self.transaction(Reader(data)))
                elif ptype == 0x06:
                    self.send(done(0x20))
        finally:
            self.db.close()

    def read_message(self):
        data, buffer = b"", b""
        while True:
            while len(buffer) < 8 or len(buffer) < struct.unpack(">H", buffer[2:4])[0]:
                chunk = self.request.recv(65536)
                if not chunk:
                    return None, None
                buffer += chunk
            length = struct.unpack(">H", buffer[2:4])[0]
            data += buffer[8:length]
            if buffer[1] & 0x01:
                return buffer[0], data
            buffer = buffer[length:]

    def send(self, payload):
        size = PACKET_SIZE - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for n, chunk in enumerate(chunks):
            last = n == len(chunks) - 1
            self.request.sendall(struct.pack(">BBHHBB", 4, 1 if last else 0, len(chunk) + 8, 0, (n + 1) % 256, 0) + chunk)

    @staticmethod
    def prelogin():
        # VERSION, ENCRYPTION (not supported), INSTOPT, MARS, then the terminator
        options = [(0, bytes([15, 0, 7, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (4, b"\x00")]
        offset, head, body = 5 * len(options) + 1, b"", b""
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(body), len(value))
            body += value
        return head + b"\xFF" + body

    def run(self, sql, params, done_token):
        """Runs a batch or a procedure body, giving the tokens of its results up to the last DONE."""
        procedure = re.match(r"(?is)^\s*CREATE\s+PROC(?:EDURE)?\s+([\w\[\].]+).*?\bAS\b(.*)$", sql)
        try:
            if procedure:
                self.db.execute("CREATE TABLE IF NOT EXISTS _procedures(name TEXT PRIMARY KEY, body TEXT)")
                self.db.execute("INSERT OR REPLACE INTO _procedures VALUES(?, ?)",
                                (procedure.group(1).strip("[]").split(".")[-1].lower(), procedure.group(2)))
                return done(token=done_token)
            out = b""
            statements = split_statements(sql)
            for statement in statements:
                cursor = self.db.execute(to_sqlite(statement), params)
                more = DONE_MORE if done_token != 0xFD or statement is not statements[-1] else 0
                if cursor.description:
                    rows = cursor.fetchall()
                    is_select = statement.lstrip().upper().startswith("SELECT")
                    out += result_set([d[0] for d in cursor.description], rows)
                    out += done(more, len(rows), SELECT if is_select else 0, done_token)
                else:
                    out += done(more, cursor.rowcount, 0, done_token)
            return out or done(token=done_token)
        except sqlite3.Error as e:
            return error_token(str(e)) + done(DONE_ERROR)

    def rpc(self, reader):
        reader.take(reader.unpack("<I") - 4)  # ALL_HEADERS
        length = reader.unpack("<H")
        name = "sp_executesql" if length == 0xFFFF and reader.unpack("<H") == 10 else reader.take(length * 2).decode("utf-16-le")
        reader.take(2)
        params = []
        try:
            while reader.pos < len(reader.data):
                key = reader.take(reader.unpack("B") * 2).decode("utf-16-le").lstrip("@")
                reader.take(1)
                params.append((key, reader.value()))
            if name.lower() == "sp_executesql":
                # the statement, then the parameter list, then the values
                sql, params = params[0][1], params[2:]
            else:
                row = self.db.execute("SELECT body FROM _procedures WHERE name = ?",
                                      (name.strip("[]").split(".")[-1].lower(),)).fetchone()
                if row is None:
                    raise sqlite3.OperationalError("Could not find stored procedure '%s'." % name)
                sql = row[0]
        except sqlite3.Error as e:
            return error_token(str(e)) + done(DONE_ERROR)
        out = self.run(sql, dict(params), 0xFF)
        if out.endswith(done(DONE_ERROR)):
            return out
        return out + b"\x79" + struct.pack("<i", 0) + done(token=0xFE)

    def transaction(self, reader):
        reader.take(reader.unpack("<I") - 4)  # ALL_HEADERS
        request = reader.unpack("<H")
        descriptor = struct.pack("<Q", id(self))
        try:
            if request == 5:
                self.db.execute("BEGIN")
                change = env_change(8, bytes([8]) + descriptor, b"\x00")
            else:
                self.db.execute("COMMIT" if request == 7 else "ROLLBACK")
                change = env_change(9 if request == 7 else 10, b"\x00", bytes([8]) + descriptor)
        except sqlite3.Error as e:
            return error_token(str(e)) + done(DONE_ERROR)
        return change + done()


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


if __name__ == "__main__":
    server = Server(("127.0.0.1", int(sys.argv[1])), Handler)
    server.db_file = sys.argv[2]
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
