#!/usr/bin/env python3
"""Writes ProtoDB.bytes, the content database that GameProtoDatabase loads ("ProtoDB/ProtoDB"), and
../Atlases/IconAtlas.prefab.txt, the placeholder icon atlas. Run it after changing any content file
and commit what it writes (both are generated: on a merge conflict in them, take either side and
run the script again):

    python3 src/Resources/ProtoDB/make_protodb.py                   # writes both files
    python3 src/Resources/ProtoDB/make_protodb.py --members ProtoCrop   # lists a type's members

The wire format is read from the game's own readers (src/SVProtoSerializer2*.cs): for each message
type, which field number sets which member and how it is read. Content is written with member
names, never with field numbers.

Content files: content/<part>.py, one per part (settings, core, farm, farm2, economy, social, events,
views, content). Each is plain Python, run with record() and message() defined; it sets

    RECORDS = [
        record("crop_wheat", "ProtoCrop", prefab="Crops/Wheat", icon="icon_wheat", waitTime=60,
               costType="coins", costAmount=5, lootItem="wheat"),
        record("mill", "ProtoMill", prefab="Buildings/Mill", levelUnlock=3, purchaseCosts={"coins": 100},
               recipeList=[{"costs": {"wheat": 3}, "waitTime": 120, "lootItem": "flour"}]),
    ]

and may also set STRINGS and EXPRESSIONS (settings, below) and EXTRA_SPRITES (sprite names that the
atlas must hold although no record names them). A record id is unique across all parts.

record(id, type, **members): a record of the database; type is a kind that ProtoData reads
    (ProtoInventoryItem, ProtoCrop, ProtoLevel, ProtoMill, ProtoSetting ...). A member that the
    type's reader does not read itself but a base part does (a sub-message that the reader reads into
    the same object, e.g. ProtoMill's field 1001, its ProtoMarketItem part) goes into that part.
Values, by how the reader reads the member:
    string: str. int/long: int. bool: True/False. float/double: int or float. bytes: bytes or str.
    enum: an int, or the name of a value of the enum (looked up in src/): uiBackground="JUNGLE".
    nested message: a dict of its members, {"waitTime": 120, "lootItem": "flour"}. Where a member is
        declared as a base type (ProtoData, ProtoMarketItem ...), message(type, **members) says
        which derived kind the value is.
    list (repeated): a list of values of the element's kind.
    map (a Dictionary, or an array of KeyValuePair): a dict {key: value}, or a list of (key, value).
    range (min and max): a tuple (min, max) or a dict.
    expression (ProtoExpression): its tokens in reverse Polish order (src/ProtoExpression.cs), as a
        list ["level", "5", ">="], or one string split at spaces ("level 5 >="), or a bool/number.
    None: the member is left unset.
A member name that the readers do not know, or a value of the wrong kind, stops the script with an
error that names the part, the record and the member, so nothing is silently dropped.

Settings (ProtoSetting records, that the managers read by name), in any part file:
    STRINGS = {"SoftCostCurrency": "coins"}             # the setting's string value
    EXPRESSIONS = {"ConsumablesAvailable": ["false"]}   # its expression value, as tokens
or record("X", "ProtoSetting", stringValue="...", expressionValue=[...]).

The icon atlas (Resources/Atlases/IconAtlas.prefab.txt, Resources.Load("Atlases/IconAtlas")) is a
prefab with one UIAtlas whose spriteList holds every sprite name that the content uses: the string
values of members whose name says icon or sprite (any case), and every part's EXTRA_SPRITES. No pixels.
"""
import difflib
import glob
import os
import re
import struct
import sys

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.normpath(os.path.join(HERE, "..", ".."))
PARTS = ["settings", "core", "farm", "farm2", "economy", "social", "events", "views", "content"]
ATLAS = os.path.join(SRC, "Resources", "Atlases", "IconAtlas.prefab.txt")


class ContentError(Exception):
    pass


# ---------------------------------------------------------------------------------------------
# The wire contract, read from the hand-written readers.

def strip_comments(text):
    out, i, n = [], 0, len(text)
    while i < n:
        c = text[i]
        if c in "\"'":
            j = i + 1
            while j < n and text[j] != c:
                j += 2 if text[j] == "\\" else 1
            out.append(text[i:j + 1])
            i = j + 1
        elif text.startswith("//", i):
            j = text.find("\n", i)
            i = n if j < 0 else j
        elif text.startswith("/*", i):
            j = text.find("*/", i + 2)
            out.append(" ")
            i = n if j < 0 else j + 2
        else:
            out.append(c)
            i += 1
    return "".join(out)


def block_end(text, start):
    """text[start] is '{'; the index after its matching '}'."""
    depth = 0
    for i in range(start, len(text)):
        if text[i] == "{":
            depth += 1
        elif text[i] == "}":
            depth -= 1
            if depth == 0:
                return i + 1
    raise ValueError("unbalanced braces")


METHOD = re.compile(r"\bstatic\s+([\w.<>\[\], ]+?)\s+(Read\w+)\s*\(\s*(?:ProtoBuf\.)?ProtoReader\s+reader\b"
                    r"(?:[^(){};]|\([^()]*\))*\)\s*\{")
CALL = re.compile(r"(?:(?<=SVProtoSerializer2\.)|(?<![.\w]))(Read\w+)\s*\(\s*reader\b([^;]*)")
PRIMITIVE_CALL = re.compile(r"(?:\(\s*([\w.]+)\s*\)\s*)?reader\s*\.\s*(Read\w+)\s*\(\s*\)")
PRIMITIVES = {"ReadString": "string", "ReadInt32": "int32", "ReadInt64": "int64", "ReadUInt32": "uint32",
              "ReadUInt64": "uint64", "ReadBoolean": "bool", "ReadSingle": "float", "ReadDouble": "double"}
SWITCH = re.compile(r"\bswitch\s*\(\s*\w+\s*\)\s*\{")
CASE = re.compile(r"(?:case\s+(0x[0-9a-fA-F]+|\d+)|default)\s*:")
IF_CASE = re.compile(r"\bif\s*\(\s*\w+\s*==\s*(\d+)\s*\)\s*\{")
MEMBER_TARGET = re.compile(r"\bretval\s*\.\s*(\w+)\s*=(?!=)")
PART_TARGET = re.compile(r"\bretval\s*=(?!=)\s*(?:\([\w.]+\)\s*)?(?:SVProtoSerializer2\.)?(Read\w+)\s*\(\s*reader\s*(,\s*retval\s*)?")
LOCAL_TARGET = re.compile(r"(?<![.\w])(\w+)\s*=(?!=)\s*(?:\([\w.]+\)\s*)?(?:SVProtoSerializer2\.)?(?:reader\s*\.\s*)?"
                          r"(?:ProtoReader\.AppendBytes|Read\w+)")


class Field:
    """One member of a message: number, member name, kind ('scalar' or 'message'), type (a scalar
    name, 'enum', or a message type name), enum (the enum's C# name) and whether it repeats."""

    def __init__(self, number, member, kind, type, repeated, enum=None):
        self.number, self.member, self.kind, self.type, self.repeated, self.enum = number, member, kind, type, repeated, enum


class Message:
    def __init__(self, name, reader):
        self.name, self.reader = name, reader
        self.fields = {}      # member -> Field
        self.bases = []       # (number, Message): base-class parts read into the same object
        self.subtypes = []    # (number, Message): the field that reads a record of a derived kind

    def is_pair(self, a, b):
        return set(self.fields) == {a, b}


class Schema:
    def __init__(self, src):
        self.src = src
        self.methods = {}
        for path in sorted(glob.glob(os.path.join(src, "SVProtoSerializer2*.cs"))):
            if "Overrides" in os.path.basename(path):
                continue
            with open(path, encoding="utf-8-sig") as f:
                text = strip_comments(f.read()).replace("global::", "")
            for m in METHOD.finditer(text):
                end = block_end(text, m.end() - 1)
                self.methods[m.group(2)] = (m.group(1).strip(), text[m.end():end - 1])
        if not self.methods:
            raise ContentError("no readers found in %s/SVProtoSerializer2*.cs" % src)
        self.kinds = {}
        self.messages = {}
        for name in self.methods:
            self.kind(name)
        for name, (rtype, body) in self.methods.items():
            if self.kinds[name][0] == "message":
                self.read_message(self.messages[rtype], body)
        self.enums = {}

    def reads(self, code):
        out = []
        for m in CALL.finditer(code):
            out.append(("call", m.group(1)))
        for m in PRIMITIVE_CALL.finditer(code):
            if m.group(2) in ("ReadFieldHeader", "TryReadFieldHeader", "SkipField"):
                continue
            if m.group(2) not in PRIMITIVES:
                raise ContentError("reader code not understood: reader.%s()" % m.group(2))
            out.append(("scalar", PRIMITIVES[m.group(2)], m.group(1)))
        if "AppendBytes" in code:
            out.append(("scalar", "bytes", None))
        return out

    def element(self, read):
        if read[0] == "scalar":
            if read[2] and read[1] in ("int32", "int64"):
                return ("enum", read[2])
            return (read[1],)
        return self.kind(read[1])

    def kind(self, name):
        """How a reader method reads: ('message', type), ('repeated', element), ('enum', type) or (scalar,)."""
        if name in self.kinds:
            return self.kinds[name]
        if name not in self.methods:
            raise ContentError("reader %s is called but not found" % name)
        rtype, body = self.methods[name]
        self.kinds[name] = None
        if re.search(r"(?<!Try)ReadFieldHeader", body):
            k = ("message", rtype)
            self.messages.setdefault(rtype, Message(rtype, name))
        else:
            r = self.reads(body)
            if len(r) != 1:
                raise ContentError("reader %s not understood" % name)
            k = self.element(r[0])
            if "TryReadFieldHeader" in body:
                k = ("repeated", k)
        self.kinds[name] = k
        return k

    @staticmethod
    def cases(body):
        """(field number, code) for each case of the field switch (or 'if (num == N)' block)."""
        out = []
        sw = SWITCH.search(body)
        if sw:
            text = body[sw.end():block_end(body, sw.end() - 1) - 1]
            marks, depth = [], 0
            for i, ch in enumerate(text):
                if ch == "{":
                    depth += 1
                elif ch == "}":
                    depth -= 1
                elif depth == 0 and ch in "cd" and (i == 0 or not (text[i - 1].isalnum() or text[i - 1] == "_")):
                    m = CASE.match(text, i)
                    if m:
                        marks.append((m.end(), m.group(1), i))
            pending = []
            for j, (end, number, _) in enumerate(marks):
                code = text[end:marks[j + 1][2] if j + 1 < len(marks) else len(text)]
                pending.append(number)
                if code.strip():
                    out.extend((int(p, 0), code) for p in pending if p is not None)
                    pending = []
        for m in IF_CASE.finditer(body):
            out.append((int(m.group(1)), body[m.end():block_end(body, m.end() - 1) - 1]))
        return out

    def read_message(self, msg, body):
        # a pair read into locals (a map entry, a range) names its parts by the constructor's order
        pair = re.search(r"\bnew\s+(KeyValuePair|Range)\s*<[^;]*>\s*\(\s*(\w+)\s*,\s*(\w+)\s*\)", body)
        names = {}
        if pair:
            names = dict(zip(pair.group(2, 3), ("key", "value") if pair.group(1) == "KeyValuePair" else ("min", "max")))
        for number, code in self.cases(body):
            reads = self.reads(code)
            if len(reads) != 1:
                raise ContentError("%s case %d: reader code not understood" % (msg.reader, number))
            part = PART_TARGET.search(code)
            if part:
                other = self.messages[self.kinds[part.group(1)][1]]
                if other is not msg:
                    (msg.bases if part.group(2) else msg.subtypes).append((number, other))
                continue
            target = MEMBER_TARGET.search(code) or LOCAL_TARGET.search(code)
            if not target:
                raise ContentError("%s case %d: no member set" % (msg.reader, number))
            member = names.get(target.group(1), target.group(1))
            k = self.element(reads[0])
            repeated = "TryReadFieldHeader" in code
            if k[0] == "repeated":
                k, repeated = k[1], True
            if k[0] == "message":
                f = Field(number, member, "message", k[1], repeated)
            elif k[0] == "enum":
                f = Field(number, member, "scalar", "enum", repeated, k[1])
            else:
                f = Field(number, member, "scalar", k[0], repeated)
            msg.fields.setdefault(f.member, f)

    def message(self, name):
        m = self.messages.get(name) or self.messages.get(name.replace("_", "."))
        if m is None:
            close = difflib.get_close_matches(name, list(self.messages), 3)
            raise ContentError("no reader reads a message %s%s" % (name, " (did you mean %s?)" % ", ".join(close) if close else ""))
        return m

    def path(self, start, target):
        """The subtype fields that lead from a message of type start to one of type target."""
        seen, queue = {start.name}, [(start, [])]
        while queue:
            msg, path = queue.pop(0)
            if msg is target:
                return path
            for number, sub in msg.subtypes:
                if sub.name not in seen:
                    seen.add(sub.name)
                    queue.append((sub, path + [(number, sub)]))
        return None

    def find(self, msg, member, seen=None):
        """The base parts (number, Message) leading to the message that reads member, and its Field."""
        if member in msg.fields:
            return [], msg.fields[member]
        seen = seen or {msg.name}
        for number, base in msg.bases:
            if base.name in seen:
                continue
            seen.add(base.name)
            found = self.find(base, member, seen)
            if found:
                return [(number, base)] + found[0], found[1]
        return None

    def members(self, msg, seen=None):
        seen = seen or {msg.name}
        names = list(msg.fields)
        for _, base in msg.bases:
            if base.name not in seen:
                seen.add(base.name)
                names += self.members(base, seen)
        return names

    def enum_values(self, name):
        """{value name: int} of the C# enum name (A.B for a nested one), or None where it is not found."""
        if name not in self.enums:
            self.enums[name] = find_enum(self.src, name)
        return self.enums[name]


def find_enum(src, name):
    parts = name.split(".")
    body = None
    for path in glob.glob(os.path.join(src, "**", "*.cs"), recursive=True):
        with open(path, encoding="utf-8-sig", errors="replace") as f:
            text = f.read()
        start = 0
        if len(parts) > 1:
            owner = re.search(r"\b(?:class|struct)\s+%s\b" % re.escape(parts[-2]), text)
            if not owner:
                continue
            start = owner.end()
        m = re.compile(r"\benum\s+%s\s*(?::\s*\w+\s*)?\{([^}]*)\}" % re.escape(parts[-1])).search(text, start)
        if m:
            body = strip_comments(m.group(1))
            break
    if body is None:
        return None
    values, last = {}, -1
    for entry in body.split(","):
        entry = re.sub(r"\[[^\]]*\]", "", entry).strip()
        if not entry:
            continue
        key, _, expr = entry.partition("=")
        key, expr = key.strip(), expr.strip()
        if expr:
            for k, v in values.items():
                expr = re.sub(r"\b%s\b" % k, str(v), expr)
            if not re.fullmatch(r"[\s\d()xXa-fA-F+\-*|&<>~]+", expr):
                break
            try:
                last = int(eval(expr, {"__builtins__": {}}))
            except Exception:
                break
        else:
            last += 1
        values[key] = last
    return values


# ---------------------------------------------------------------------------------------------
# Content values and the protobuf encoding.

class Value:
    """A message of a named type, written with member names: a record or a nested message()."""

    def __init__(self, type, members, id=None):
        self.type, self.members, self.id = type, members, id


def record(id, type, /, **members):
    if not isinstance(id, str) or not id:
        raise ContentError("record(%r, %r): the id must be a non-empty string" % (id, type))
    return Value(type, members, id)


def message(type, /, **members):
    return Value(type, members)


def varint(n):
    if n < 0:
        n += 1 << 64
    out = bytearray()
    while True:
        b = n & 0x7F
        n >>= 7
        out.append(b | (0x80 if n else 0))
        if not n:
            return bytes(out)


def key(number, wire):
    return varint(number << 3 | wire)


def delimited(number, payload):
    return key(number, 2) + varint(len(payload)) + payload


RANGES = {"int32": (-2 ** 31, 2 ** 31 - 1), "int64": (-2 ** 63, 2 ** 63 - 1),
          "uint32": (0, 2 ** 32 - 1), "uint64": (0, 2 ** 64 - 1), "enum": (-2 ** 31, 2 ** 31 - 1)}


class Writer:
    def __init__(self, schema):
        self.schema = schema
        self.sprites = set()

    def fail(self, where, text):
        path = ".".join(where[2:])
        raise ContentError("%s: %s" % (": ".join(where[:2] + ([path] if path else [])), text))

    def scalar(self, where, field, value):
        t = field.type
        if t == "string":
            if not isinstance(value, str):
                self.fail(where, "wants a string, got %r" % (value,))
            return delimited(field.number, value.encode("utf-8"))
        if t == "bytes":
            if isinstance(value, str):
                value = value.encode("utf-8")
            if not isinstance(value, (bytes, bytearray)):
                self.fail(where, "wants bytes, got %r" % (value,))
            return delimited(field.number, bytes(value))
        if t == "bool":
            if not isinstance(value, bool):
                self.fail(where, "wants True or False, got %r" % (value,))
            return key(field.number, 0) + varint(int(value))
        if t in ("float", "double"):
            if isinstance(value, bool) or not isinstance(value, (int, float)):
                self.fail(where, "wants a number, got %r" % (value,))
            if t == "float":
                return key(field.number, 5) + struct.pack("<f", value)
            return key(field.number, 1) + struct.pack("<d", value)
        if t == "enum" and isinstance(value, str):
            values = self.schema.enum_values(field.enum)
            if not values:
                self.fail(where, "enum %s has no named values in src/: give its value as an int" % field.enum)
            if value not in values:
                self.fail(where, "%r is not a value of enum %s (%s)" % (value, field.enum, ", ".join(values)))
            value = values[value]
        if isinstance(value, bool) or not isinstance(value, int):
            self.fail(where, "wants an int%s, got %r" % (" or a name of enum " + field.enum if field.enum else "", value))
        low, high = RANGES[t]
        if not low <= value <= high:
            self.fail(where, "%d is out of range for %s" % (value, t))
        return key(field.number, 0) + varint(value)

    def nested(self, where, field, value, sprite):
        """The body of a nested message of the field's type."""
        msg = self.schema.messages[field.type]
        if isinstance(value, Value):
            return self.message(where, msg, value, sprite)
        if isinstance(value, dict):
            return self.members(where, msg, value, sprite)
        if msg.name == "ProtoExpression":
            if isinstance(value, str):
                value = value.split()
            elif isinstance(value, (bool, int, float)):
                value = [value]
            if isinstance(value, (list, tuple)):
                tokens = [str(t).lower() if isinstance(t, bool) else str(t) for t in value]
                return self.members(where, msg, {"rpnStream": tokens})
        for a, b in (("key", "value"), ("min", "max")):
            if msg.is_pair(a, b) and isinstance(value, (tuple, list)) and len(value) == 2:
                return self.members(where, msg, {a: value[0], b: value[1]}, sprite)
        self.fail(where, "wants a %s (a dict of its members), got %r" % (msg.name, value))

    def field(self, where, field, value, sprite):
        where = where + [field.member]
        if field.repeated:
            items = value
            if isinstance(value, dict) and field.kind == "message" and self.schema.messages[field.type].is_pair("key", "value"):
                items = list(value.items())
            if not isinstance(items, (list, tuple)):
                self.fail(where, "wants a list, got %r" % (value,))
            out = b""
            for i, item in enumerate(items):
                out += self.one(where[:-1] + ["%s[%d]" % (field.member, i)], field, item, sprite)
            return out
        return self.one(where, field, value, sprite)

    def one(self, where, field, value, sprite):
        if field.kind == "scalar":
            if sprite and field.type == "string" and value:
                self.sprites.add(value)
            return self.scalar(where, field, value)
        return delimited(field.number, self.nested(where, field, value, sprite and field.type != "ProtoExpression"))

    def members(self, where, msg, members, sprite=False):
        parts = {}   # number -> encoded fields of a base part
        fields = []
        for name, value in members.items():
            if not isinstance(name, str):
                self.fail(where, "member names are strings, got %r" % (name,))
            if value is None:
                continue
            found = self.schema.find(msg, name)
            if not found:
                known = self.schema.members(msg)
                close = difflib.get_close_matches(name, known, 3)
                self.fail(where + [name], "%s has no member %s that its reader (%s) or its base parts read%s" % (
                    msg.name, name, msg.reader, "; did you mean %s?" % ", ".join(close) if close else ""))
            bases, field = found
            sprite_member = name != "key" and (sprite or re.search("icon|sprite", name, re.I) is not None)
            fields.append((bases, field, self.field(where, field, value, sprite_member)))
        return self.assemble(fields)

    def assemble(self, fields):
        """Fields in number order; a member of a base part goes into that part's sub-message."""
        direct = [(f.number, data) for bases, f, data in fields if not bases]
        nested = {}
        for bases, f, data in fields:
            if bases:
                nested.setdefault(bases[0][0], []).append((bases[1:], f, data))
        for number, inner in nested.items():
            direct.append((number, delimited(number, self.assemble(inner))))
        return b"".join(data for _, data in sorted(direct, key=lambda d: d[0]))

    def message(self, where, declared, value, sprite=False):
        """The body of a message of the declared type holding value (of that type or a derived one)."""
        try:
            msg = self.schema.message(value.type)
        except ContentError as e:
            self.fail(where, str(e))
        path = self.schema.path(declared, msg)
        if path is None:
            self.fail(where, "a %s is not read where a %s is" % (msg.name, declared.name))
        body = self.members(where, msg, value.members, sprite)
        for number, _ in reversed(path):
            body = delimited(number, body)
        return body

    def database(self, records):
        root = self.schema.message("ProtoData")
        out = b""
        for part, rec in records:
            where = ["content/%s.py" % part, "record %r (%s)" % (rec.id, rec.type)]
            out += delimited(1, delimited(1, rec.id.encode("utf-8")) + delimited(2, self.message(where, root, rec)))
        return out


# ---------------------------------------------------------------------------------------------

def load_parts(content_dir):
    records, sprites, ids = [], [], {}
    for part in PARTS:
        path = os.path.join(content_dir, part + ".py")
        if not os.path.exists(path):
            continue
        scope = {"record": record, "message": message, "__file__": path}
        with open(path, encoding="utf-8") as f:
            exec(compile(f.read(), path, "exec"), scope)
        own = []
        for name, value in sorted(scope.get("STRINGS", {}).items()):
            own.append(record(name, "ProtoSetting", stringValue=value))
        for name, tokens in sorted(scope.get("EXPRESSIONS", {}).items()):
            own.append(record(name, "ProtoSetting", expressionValue=tokens))
        for rec in scope.get("RECORDS", []):
            if not isinstance(rec, Value) or rec.id is None:
                raise ContentError("content/%s.py: RECORDS holds %r, not a record(...)" % (part, rec))
            own.append(rec)
        for rec in own:
            if rec.id in ids:
                raise ContentError("content/%s.py: record %r is also in content/%s.py" % (part, rec.id, ids[rec.id]))
            ids[rec.id] = part
            records.append((part, rec))
        sprites += list(scope.get("EXTRA_SPRITES", []))
    return records, sprites


def atlas_text(sprites):
    items = ", ".join('{ name = "%s" }' % s for s in sorted(sprites))
    return ("# The placeholder icon atlas: every sprite name that the content uses, no pixels.\n"
            "# Written by ProtoDB/make_protodb.py; do not edit.\n"
            "object IconAtlas\n"
            "component UIAtlas\n"
            "spriteList = [%s]\n" % items)


def describe(schema, name):
    """The members of a message type, as the content names them."""
    msg = schema.message(name)
    lines = ["%s (read by %s):" % (msg.name, msg.reader)]
    def kind(f):
        if f.enum:
            return "enum %s (%s)" % (f.enum, ", ".join(schema.enum_values(f.enum) or ["ints"]))
        if f.kind == "message" and schema.messages[f.type].is_pair("key", "value"):
            pair = schema.messages[f.type].fields
            return "map %s -> %s" % (kind(pair["key"]), kind(pair["value"]))
        return f.type

    for f in sorted(msg.fields.values(), key=lambda f: f.number):
        map_ = f.kind == "message" and schema.messages[f.type].is_pair("key", "value")
        lines.append("  %-36s %s%s" % (f.member, "list of " if f.repeated and not map_ else "", kind(f)))
    for number, base in msg.bases:
        lines.append("  (field %d: base part %s; --members %s lists it)" % (number, base.name, base.name))
    if msg.subtypes:
        lines.append("  derived kinds: " + ", ".join(sub.name for _, sub in msg.subtypes))
    return "\n".join(lines)


def main():
    try:
        schema = Schema(SRC)
        if sys.argv[1:2] == ["--members"]:
            print("\n".join(describe(schema, name) for name in sys.argv[2:]))
            return
        records, extra = load_parts(os.path.join(HERE, "content"))
        writer = Writer(schema)
        data = writer.database(records)
        sprites = writer.sprites | set(extra)
        for s in sprites:
            if not isinstance(s, str) or '"' in s:
                raise ContentError("sprite name %r: a string without quotes" % (s,))
    except ContentError as e:
        sys.exit("make_protodb: %s" % e)
    with open(os.path.join(HERE, "ProtoDB.bytes"), "wb") as f:
        f.write(data)
    os.makedirs(os.path.dirname(ATLAS), exist_ok=True)
    with open(ATLAS, "w", encoding="utf-8") as f:
        f.write(atlas_text(sprites))
    print("ProtoDB.bytes: %d records, %d bytes; IconAtlas: %d sprites" % (len(records), len(data), len(sprites)))


if __name__ == "__main__":
    main()
