#!/usr/bin/env python3
"""Scanner stand-in: a test aid, not part of the program.

There is no scanner on a test machine, so this program takes its place. It makes a pseudo-terminal
pair, links the program's end where SerialPort.GetPortNames() lists it (default /dev/ttyUSB9, so it
needs root), and answers the service-port protocol from state it keeps:
the version reply of the model it plays (--type-code, --xml; an 8300 by default), the current interface,
the configuration of every interface (active, user and factory copies, read and written tag by tag or in
blocks), feature set, event logs, statistics, serial, model and board serial, and resets.

What it shares with the program is read from the program's own files: the six strTPCmd action codes
(src/ServicePort/TestPortCommands.cs), the ReadVersion layout (src/ServicePort/ReadVersionResponse.cs),
and the interfaces, tags and defaults of the master settings XML (src/Database/<folder>/<release>.xml).
Frames: commands 01 L OP OP payload CS (L counts the bytes after it) or 81 00 00 L16 OP OP payload CS;
replies 02 L data CS or 82 00 00 L16 data CS; the checksum makes the byte sum of a frame zero.
Configuration blocks (ReadFirstConfigBlock / ReadSuccessiveConfigBlock) carry the tags of the current
interface as records [tag16][length8][value], split into parts of at most 64 bytes; a single ACK
follows the last part.
The boot loader (entered by EnterBoatLoaderMode 0047, or held in from the start with --bootloader, as DTR
holds a scanner there for a recovery) answers boot frames 01 SIZE16 CMD payload CS:
interface parameters, baud rate, erase block, program device and reset system; the state file shows its
flash program blocks as "flash" (trailing 0xFF left out) and "boot" = 1 while it runs.
A model without a boot loader (e.g. --type-code 55 --xml src/Database/Mgl9800i/980001.xml, a 9800i) is updated
by MosaicS37Record (0600 00 record text in ASCII, as src/UpdateAttachedScanner.cs sends it).
The stand-in takes both frame formats, so its ReadVersion reports extended mode supported (flags bit 0) and
src/ScannerInformation.cs decides whether the program switches to it (the fixed lasers never, the 9800i does);
data replies then come in extended frames. A record is answered by a bare ACK, or NAK when it fails its check,
in either format, as the updater compares the reply with a bare 06. The check: S, a type digit other than 4
(address of 2, 3 or 4 bytes by type), a byte count of the bytes after it, a checksum making their sum 0xFF, and
for S1-S3 data within the program blocks of the boot loader's flash (0x4000-0xFFFF), where it is programmed.
The first record of a download (any record while none is under way) erases the program blocks; S7-S9 end it.
Event log and statistics grow with use: a refused request (NAK) logs the model's .evt event
Host_not_responding and a reset Motor_stalled (one record per event, with its count); the statistics
(ids 0-5) are power-on seconds, commands received, refused, resets, configuration writes and labels read.
The host port (--host-link, default /dev/ttyACM9 beside /dev/ttyUSB9) is a second pty: whatever the host sends there makes
the scanner read a label and send its data (UPC-A digits and CR). While running, both links are listed
in HKLM\HARDWARE\DEVICEMAP\SERIALCOMM of Mono's registry ($MONO_REGISTRY_PATH or /etc/mono/registry),
as a serial driver lists its ports on Windows.

Start:  python3 stubs/scanner_standin.py [--link /dev/ttyUSB9] [--state FILE] [--silent] [--set TAG=HEX]
        [--featureset HEX] [--type-code 42 --xml src/Database/MglFxdLaser/830001.xml] [--bootloader] [--mute-after OP:N]
It prints "ready <link>" when the port can be opened and runs until SIGTERM or Ctrl-C, which remove the
link. --state names a file rewritten after every change, one "key=value" per line (interface, resets,
featureset, active.<interface>.<tag>, user..., factory...). --silent reads but never answers. --set
0103=0BB8 holds that value for tag 0103 in every block in place of the default (repeatable). --featureset 0005
is the feature set the scanner starts with (else none). --mute-after 002C:1 answers one command 002C (hex) and
then stops answering anything, as a scanner that stops answering halfway through a job.
Mono cannot open a pty without stubs/ptyshim.c: run the program with LD_PRELOAD=stubs/libptyshim.so
(the stand-in builds that library with gcc when it is missing).
"""
import argparse
import glob
import os
import re
import select
import signal
import subprocess
import sys
import time
import tty
import xml.etree.ElementTree as ET

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, '..', 'src')
ACK, NAK = b'\x06', b'\x15'


def checksum(data):
    return (-sum(data)) & 0xFF


def action_codes():
    """The strTPCmd constants of TestPortCommands.cs, as {name: item number}."""
    text = open(os.path.join(SRC, 'ServicePort', 'TestPortCommands.cs')).read()
    return {name: int(value, 16) for name, value in re.findall(r'strTPCmd(\w+) = "([0-9A-Fa-f]{4})"', text)}


def version_layout():
    """Offsets into the reply frame of each ReadVersionResponse field, as {name: (kind, offset, size)}."""
    text = open(os.path.join(SRC, 'ServicePort', 'ReadVersionResponse.cs')).read()
    text = text[:text.index('class', text.index('class ReadVersionResponse') + 5)]
    sizes = {'UInt16': 2, 'Byte': 1, 'Int': 4}
    layout = {}
    for name, kind, offset, size in re.findall(r'public\s+\w+\s+(\w+)\s*(?:\(\))?\s*\{[^;]*?\bGet(UInt16|String|Byte|Int)\((\d+)(?:,\s*(\d+))?\)', text):
        layout[name] = (kind, int(offset), int(size) if size else sizes[kind])
    return layout


class Scanner:
    def __init__(self, xml_path, type_code, reboot_s):
        self.codes = action_codes()
        self.layout = version_layout()
        self.reboot_s = reboot_s
        root = ET.parse(xml_path).getroot()
        products = root.find('products').findall('product')
        self.model = products[0].get('type')
        mask = int(products[0].get('mask'), 16)
        folder = os.path.dirname(xml_path)
        evt = sorted(glob.glob(os.path.join(folder, '*.evt')))
        self.version = {
            'ScannerType': type_code, 'SoftwareVersionNumber': 0x3130,
            'ApplicationCode': os.path.splitext(os.path.basename(evt[0]))[0] if evt else '',
            'CometROMNumber': 'CR10000001', 'CPLDRevisionNumber': 1,
            'R99VersionForMCF': os.path.splitext(os.path.basename(xml_path))[0],
            'ScaleInterfaceHardware': 0, 'ScaleInterfaceSelected': 0xFF,
            'CompileTimeStringAddress': 0x00100000, 'DoesScannerSupportExtendedMode': 1}
        self.memory = {0x00100000: ('Jan 01 2024 12:00:00 ' + self.model).ljust(0x60).encode()}
        # Interfaces: the values of tag 0001; one configuration block per interface that has a default.
        names, self.defaults = {}, {}
        for item in root.find('tagitems').findall('tagitem'):
            tag = int(item.get('id'), 16)
            if tag == 1:
                names = {v.get('name'): int(v.text, 16) for v in item.findall('value')}
        for item in root.find('tagitems').findall('tagitem'):
            tag = int(item.get('id'), 16)
            if not int(item.get('products'), 16) & mask or item.get('type') == 'Action':
                continue
            for d in item.findall('default'):
                key = names[d.get('interface')] if d.get('interface') else None
                self.defaults.setdefault(key, {})[tag] = bytes.fromhex(d.text)
        self.interfaces = list(names.values())
        self.blocks = [i for i in self.interfaces if i in self.defaults]
        self.active = {i: self.default_block(i) for i in self.blocks}
        self.user = {i: dict(b) for i, b in self.active.items()}
        self.factory = {i: dict(b) for i, b in self.active.items()}
        self.current = self.blocks[0]
        self.extended = False
        self.changed = False
        self.resets = 0
        self.featureset = 0
        self.block_parts = []
        # Event log, statistics and labels: kept as the scanner is used (see note, log_event, statistics).
        self.started = time.time()
        self.event_codes = read_evt(evt[0]) if evt else {}
        self.events = []
        self.commands = {}
        self.refused = 0
        self.labels = 0
        self.serial, self.board_serial = 'SN00012345', 'BS00067890'
        self.init_boot_loader()

    def default_block(self, interface):
        block = dict(self.defaults.get(None, {}))
        block.update(self.defaults[interface])
        block[1] = interface.to_bytes(2, 'big')
        return block

    def block_of(self, interface):
        return self.blocks.index(interface) + 1 if interface in self.blocks else 0

    def reply(self, data):
        if self.extended:
            frame = bytes([0x82, 0, 0]) + (len(data) + 1).to_bytes(2, 'big') + data
        else:
            frame = bytes([0x02, len(data) + 1]) + data
        return frame + bytes([checksum(frame)])

    def version_data(self):
        end = max(off + size for _, off, size in self.layout.values())
        data = bytearray(end - 2)
        for name, (kind, off, size) in self.layout.items():
            value = self.version[name]
            if kind == 'String':
                data[off - 2:off - 2 + size] = value.ljust(size).encode()[:size]
            else:
                data[off - 2:off - 2 + size] = value.to_bytes(size, 'big')
        return bytes(data)

    def read_memory(self, address, length):
        out = bytearray(b'\xff' * length)
        for start, image in self.memory.items():
            for i in range(length):
                if 0 <= address + i - start < len(image):
                    out[i] = image[address + i - start]
        return bytes(out)

    def handle(self, op, body):
        """Answer one command; returns the reply bytes."""
        cur = self.active.get(self.current, {})
        if self.boot:
            return self.boot_handle(op, body)
        if op == 0x0047:
            self.boot, self.extended = True, False
            return ACK
        if op == 0x011B:
            return self.reply(self.version_data())
        if op == 0x0009 and len(body) == 1:
            self.extended = body[0] == 1
            return ACK
        if op == 0x0011 and len(body) == 2:
            item = int.from_bytes(body, 'big')
            if item == 1:
                return self.reply(self.current.to_bytes(2, 'big'))
            return self.reply(cur[item]) if item in cur else NAK
        if op == 0x0010 and len(body) >= 2:
            item, value = int.from_bytes(body[:2], 'big'), bytes(body[2:])
            return self.write_config(item, value)
        if op in (0x0012, 0x0015):
            (self.user if op == 0x0012 else self.factory)[self.current] = dict(cur)
            return ACK
        if op == 0x0018 and len(body) == 1:
            self.active[self.current] = self.default_block(self.current)
            for copy in ([self.user] if body[0] == 1 else [self.factory] if body[0] == 2 else []):
                copy[self.current] = self.default_block(self.current)
            return ACK
        if op == 0x001A:
            self.resets += 1
            return ACK
        if op == 0x0008:
            return self.reply(b'S' if self.changed else b'f')
        if op == 0x0132 and len(body) == 6:
            return self.reply(self.read_memory(int.from_bytes(body[:4], 'big'), body[5]))
        if op == 0x0240 and len(body) == 1 and body[0] in (2, 4, 6):
            return self.reply({2: self.serial, 4: self.model, 6: self.board_serial}[body[0]].ljust(10).encode())
        if op == 0x0346:
            return self.reply(b''.join(i.to_bytes(2, 'big') + b'\x01' for i in self.interfaces))
        if op == 0x0242:
            return self.reply(b''.join(bytes([i, self.block_of(i)]) for i in self.interfaces))
        if op == 0x0146:
            data = b''.join(t.to_bytes(2, 'big') + bytes([len(v)]) + v for t, v in sorted(cur.items()))
            self.block_parts = [data[i:i + 64] for i in range(0, len(data), 64)]
        if op in (0x0146, 0x0246):
            return self.reply(op.to_bytes(2, 'big') + self.block_parts.pop(0)) if self.block_parts else ACK
        if op == 0x002C and len(body) == 1:
            return self.reply(self.event_record(self.events[body[0]]) if body[0] < len(self.events) else b'')
        if op == 0x022C and len(body) == 1:
            return self.reply(b'\x01' + self.event_text(self.events[body[0]]).encode() if body[0] < len(self.events) else b'\x00')
        stats = self.statistics()
        if op == 0x0031 and len(body) == 1 and body[0] < len(stats):
            return self.reply(stats[body[0]][1].to_bytes(4, 'big'))
        if op == 0x0131 and body[:1] == b'\x00':
            return self.reply(b'\x01' + len(stats).to_bytes(4, 'big') + ('Statistics of the %s' % self.model).encode())
        if op == 0x0131 and len(body) == 3:
            n = int.from_bytes(body[1:], 'big')
            return self.reply(b'\x01' + ('%s: %d' % stats[n]).encode() if n < len(stats) else b'\x00')
        if op == 0x0600 and body[:1] == b'\x00':
            return self.s37_record(bytes(body[1:]))
        if op == 0x0270 and body[:1] == b'\x01':
            return self.reply(self.featureset.to_bytes(2, 'big') + b'\x00\x00')
        if op == 0x0270 and len(body) == 3:
            mask = int.from_bytes(body[1:], 'big')
            self.featureset = self.featureset | mask if body[0] == 0 else self.featureset & ~mask
            return ACK
        return NAK

    def note(self, op, answer):
        """Counts a command once answered (op None: a frame that could not be read); a refused one is logged."""
        self.commands[op] = self.commands.get(op, 0) + 1
        if answer == NAK:
            self.refused += 1
            self.log_event('Host_not_responding', op or 0, self.refused)

    def log_event(self, name, data, extra=0):
        """Records an event of the model's .evt file: one record per module and code, with its count."""
        module, code = self.event_codes.get(name, (0, 0))
        hours = int(time.time() - self.started) // 3600
        for record in self.events:
            if record[1:3] == [module, code]:
                record[3:] = [data, extra, hours, min(record[6] + 1, 255)]
                return
        self.events.append([1, module, code, data, extra, hours, 1])

    def event_record(self, record):
        kind, module, code, data, extra, hours, count = record
        return bytes([kind, module, code]) + data.to_bytes(4, 'big') + extra.to_bytes(4, 'big') + hours.to_bytes(2, 'big') + bytes([count])

    def event_text(self, record):
        names = {v: k for k, v in self.event_codes.items()}
        return '%s: %d time(s), last data %08X, at %d hours' % (names.get(tuple(record[1:3]), 'Event'), record[6], record[3], record[5])

    def statistics(self):
        """The counters, by statistic id: (name, value)."""
        return [('Power on seconds', int(time.time() - self.started)), ('Commands received', sum(self.commands.values())),
                ('Commands refused', self.refused), ('Resets', self.resets),
                ('Configuration writes', self.commands.get(0x0010, 0)), ('Labels read', self.labels)]

    def scan_label(self):
        """The data of the next label read, as sent on the host port: a UPC-A number and CR."""
        self.labels += 1
        digits = '%011d' % (40000000000 + self.labels)
        check = (10 - (3 * sum(map(int, digits[0::2])) + sum(map(int, digits[1::2]))) % 10) % 10
        return (digits + str(check) + '\r').encode()

    def write_config(self, item, value):
        codes = self.codes
        interface = int.from_bytes(value, 'big') if value else 0
        if item == 1 or item == codes['ChangeInterfaceWithoutRestore']:
            if interface not in self.interfaces:
                return NAK
            self.current = interface
        elif item == codes['RestoreInterfaceFromMaster'] and interface in self.blocks:
            self.current = interface
            self.active[interface] = self.default_block(interface)
        elif item == codes['RestoreInterfaceFromFactory'] and interface in self.blocks:
            self.current = interface
            self.active[interface] = dict(self.factory[interface])
        elif item in (codes['CommitInterfaceToUser'], codes['CommitInterfaceToFactory'], codes['CommitInterfaceToBothUserAndFactory']):
            if item != codes['CommitInterfaceToFactory']:
                self.user[self.current] = dict(self.active[self.current])
            if item != codes['CommitInterfaceToUser']:
                self.factory[self.current] = dict(self.active[self.current])
        elif item == 0x7FF8 and len(value) >= 4:
            address = 0x400C0000 + int.from_bytes(value[:2], 'big')
            image = bytearray(self.read_memory(0x400C0000, max(address - 0x400C0000 + len(value) - 4, 0)))
            image[address - 0x400C0000:] = value[4:]
            self.memory[0x400C0000] = bytes(image)
        elif self.current in self.active:
            self.active[self.current][item] = value
        else:
            return NAK
        self.changed = True
        return ACK

    def reset(self):
        """What the scanner does after it has acknowledged ResetScanner."""
        self.extended = False
        self.active = {i: dict(b) for i, b in self.user.items()}
        self.log_event('Motor_stalled', self.resets)

    # Boot loader. Flash of 64 KB in four blocks:
    # block 0 holds the boot loader itself, blocks 1-3 (type 0x50) the program, at first an old
    # firmware. Program blocks are erased to 0xFF; a program record is refused unless every byte
    # it writes lies in a program block and is erased.
    BLOCK_STARTS, FLASH_END, BLOCK_TYPES = [0x0000, 0x4000, 0x8000, 0xC000], 0xFFFF, [0x42, 0x50, 0x50, 0x50]

    def init_boot_loader(self):
        self.boot = False
        self.s37_loading = False
        self.baud = 19200
        self.flash = bytearray(b'\xff' * (self.FLASH_END + 1))
        self.flash[0:0x100] = b'BOOT' * 0x40
        old = b'OLD FIRMWARE 1.0 ' * 40
        self.flash[0x4000:0x4000 + len(old)] = old

    def block_at(self, address):
        return max(i for i, start in enumerate(self.BLOCK_STARTS) if start <= address)

    def boot_reply(self, data):
        frame = b'\x02' + (len(data) + 1).to_bytes(2, 'big') + data
        return frame + bytes([checksum(frame)])

    def boot_handle(self, cmd, body):
        """Answer one boot-loader command."""
        blocks = len(self.BLOCK_STARTS)
        if cmd == 0x03:
            return self.boot_reply(bytes([0x01, self.version['ScannerType'] & 0xFF, 0, blocks, 1, 0])
                                   + self.version['ApplicationCode'].ljust(8).encode()[:8] + (0x0110).to_bytes(2, 'big')
                                   + b''.join(a.to_bytes(4, 'big') for a in self.BLOCK_STARTS + [self.FLASH_END])
                                   + bytes(self.BLOCK_TYPES))
        bauds = {0x14: 9600, 0x15: 19200, 0x16: 38400, 0x17: 57600, 0x18: 115200, 0x20: 230400, 0x21: 460800, 0x22: 921600}
        if cmd in bauds:
            self.baud = bauds[cmd]
            return ACK
        if cmd == 0x07 and len(body) == 1 and body[0] < blocks and self.BLOCK_TYPES[body[0]] == 0x50:
            end = (self.BLOCK_STARTS + [self.FLASH_END + 1])[body[0] + 1]
            self.flash[self.BLOCK_STARTS[body[0]]:end] = b'\xff' * (end - self.BLOCK_STARTS[body[0]])
            return ACK
        if cmd == 0x0B and len(body) >= 6:
            length, address, data = int.from_bytes(body[:2], 'big'), int.from_bytes(body[2:6], 'big'), body[6:]
            if (len(data) != length or address + length > self.FLASH_END + 1
                    or any(self.BLOCK_TYPES[self.block_at(a)] != 0x50 for a in (address, address + length - 1))
                    or any(b != 0xFF for b in self.flash[address:address + length])):
                return NAK
            self.flash[address:address + length] = data
            return ACK
        if cmd == 0x02:
            self.boot = False
            self.resets += 1
            return ACK
        return NAK

    # Address bytes of each S-record type (S4 is reserved).
    S37_ADDRESS = {0: 2, 1: 2, 2: 3, 3: 4, 5: 2, 6: 3, 7: 4, 8: 3, 9: 2}

    def s37_record(self, text):
        """One S-record of a MosaicS37Record (its text): ACK once checked and, for a data record, programmed."""
        try:
            kind, data = int(text[1:2].decode()), bytes.fromhex(text[2:].decode())
        except ValueError:
            return NAK
        size = self.S37_ADDRESS.get(kind)
        if text[:1] != b'S' or size is None or len(data) < size + 2 or data[0] != len(data) - 1 or sum(data) & 0xFF != 0xFF:
            return NAK
        address, payload = int.from_bytes(data[1:1 + size], 'big'), data[1 + size:-1]
        if kind in (1, 2, 3) and not self.BLOCK_STARTS[1] <= address <= address + len(payload) <= self.FLASH_END + 1:
            return NAK
        if not self.s37_loading:
            self.flash[self.BLOCK_STARTS[1]:] = b'\xff' * (self.FLASH_END + 1 - self.BLOCK_STARTS[1])
        self.s37_loading = kind < 7
        if kind in (1, 2, 3):
            self.flash[address:address + len(payload)] = payload
        return ACK

    def boot_state(self):
        program = bytes(self.flash[self.BLOCK_STARTS[1]:]).rstrip(b'\xff')
        return ['boot=%d' % self.boot, 'baud=%d' % self.baud, 'flash=%s' % program.hex().upper()]

    def state(self):
        lines = ['model=%s' % self.model, 'interface=%04X' % self.current, 'resets=%d' % self.resets,
                 'featureset=%04X' % self.featureset, 'extended=%d' % self.extended, 'refused=%d' % self.refused,
                 'labels=%d' % self.labels]
        lines += self.boot_state()
        for name, copy in (('active', self.active), ('user', self.user), ('factory', self.factory)):
            for i, block in sorted(copy.items()):
                lines += ['%s.%04X.%04X=%s' % (name, i, t, v.hex().upper()) for t, v in sorted(block.items())]
        return '\n'.join(lines) + '\n'


def frames(buf):
    """Split complete command frames off the front of buf; yields (op, body) or None for a bad frame."""
    while buf:
        if buf[0] == 0x81:
            if len(buf) < 5:
                return
            total = 5 + int.from_bytes(buf[3:5], 'big')
            start = 5
        elif buf[0] == 0x01:
            if len(buf) < 2:
                return
            total = 2 + buf[1]
            start = 2
        else:
            del buf[0]
            yield None
            continue
        if len(buf) < total:
            return
        frame = bytes(buf[:total])
        del buf[:total]
        if sum(frame) & 0xFF or total < start + 3:
            yield None
        else:
            yield int.from_bytes(frame[start:start + 2], 'big'), frame[start + 2:-1]


def read_evt(path):
    """The events of the model's .evt file, as {code name: (module, code)}."""
    sections, section = {}, None
    for line in open(path):
        line = line.strip()
        if line.startswith('['):
            section = sections.setdefault(line.strip('[]'), {})
        elif '=' in line and section is not None:
            key, value = line.split('=', 1)
            section[int(key, 16)] = value
    return {name: (module, code) for module, title in sections.get('Modules', {}).items()
            for code, name in sections.get(title, {}).items()}


def serial_map(links, add):
    """Adds or removes the links in HKLM\\HARDWARE\\DEVICEMAP\\SERIALCOMM of Mono's registry, as a serial
    driver fills that map on Windows (Mono keeps a key as values.xml in a folder named after its path)."""
    folder = os.path.join(os.environ.get('MONO_REGISTRY_PATH', '/etc/mono/registry'), 'LocalMachine', 'hardware', 'devicemap', 'serialcomm')
    os.makedirs(folder, exist_ok=True)
    path = os.path.join(folder, 'values.xml')
    root = ET.parse(path).getroot() if os.path.exists(path) else ET.Element('values')
    names = ['\\Device\\' + os.path.basename(link) for link in links]
    for value in [v for v in root if v.get('name') in names]:
        root.remove(value)
    for name, link in zip(names, links) if add else []:
        ET.SubElement(root, 'value', name=name, type='string').text = link
    ET.ElementTree(root).write(path + '.tmp')
    os.replace(path + '.tmp', path)


def boot_frames(buf):
    """Split complete boot-loader frames (01 SIZE16 CMD payload CS, SIZE counting the bytes after
    it) off the front of buf; yields (cmd, payload) or None for a bad frame."""
    while buf:
        if buf[0] != 0x01:
            del buf[0]
            yield None
            continue
        if len(buf) < 3 or len(buf) < 3 + int.from_bytes(buf[1:3], 'big'):
            return
        total = 3 + int.from_bytes(buf[1:3], 'big')
        frame = bytes(buf[:total])
        del buf[:total]
        yield None if sum(frame) & 0xFF or total < 5 else (frame[3], frame[4:-1])


def build_shim():
    lib, src = os.path.join(HERE, 'libptyshim.so'), os.path.join(HERE, 'ptyshim.c')
    if not os.path.exists(lib) or os.path.getmtime(lib) < os.path.getmtime(src):
        subprocess.check_call(['gcc', '-shared', '-fPIC', '-O2', '-o', lib, src, '-ldl'])


def main():
    parser = argparse.ArgumentParser(description='Scanner stand-in on a pseudo-terminal.')
    parser.add_argument('--link', default='/dev/ttyUSB9')
    parser.add_argument('--xml', default=os.path.join(SRC, 'Database', 'MglFxdLaser', '830001.xml'))
    parser.add_argument('--type-code', type=int, default=42, help='ScannerType code of the model (42 = 8300)')
    parser.add_argument('--state')
    parser.add_argument('--silent', action='store_true')
    parser.add_argument('--reboot-ms', type=int, default=1000)
    parser.add_argument('--bootloader', action='store_true',
                        help='start held in the boot loader, as DTR holds the scanner there for a recovery')
    parser.add_argument('--host-link', help='link of the scanner\'s host port (default: --link with USB replaced by ACM)')
    parser.add_argument('--set', action='append', default=[], metavar='TAG=HEX',
                        help='hold this value (hex) for the tag (hex) in every block instead of its default')
    parser.add_argument('--featureset', type=lambda v: int(v, 16), default=0, help='feature set (hex) the scanner starts with')
    parser.add_argument('--mute-after', metavar='OP:N',
                        help='answer N commands of this op code (hex), then stop answering, as --silent')
    args = parser.parse_args()
    mute = args.mute_after.split(':') if args.mute_after else None
    args.host_link = args.host_link or (args.link.replace('USB', 'ACM') if 'USB' in args.link else args.link + 'H')

    build_shim()
    scanner = Scanner(args.xml, args.type_code, args.reboot_ms / 1000.0)
    scanner.boot = args.bootloader
    scanner.featureset = args.featureset
    for setting in args.set:
        tag, value = setting.split('=')
        for copy in (scanner.active, scanner.user, scanner.factory):
            for block in copy.values():
                block[int(tag, 16)] = bytes.fromhex(value)
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.islink(args.link):
        os.unlink(args.link)
    os.symlink(os.ttyname(slave), args.link)
    host, host_slave = os.openpty()
    tty.setraw(host_slave)
    if os.path.islink(args.host_link):
        os.unlink(args.host_link)
    os.symlink(os.ttyname(host_slave), args.host_link)
    serial_map([args.link, args.host_link], True)

    def stop(*_):
        if os.path.islink(args.link) and os.readlink(args.link) == os.ttyname(slave):
            os.unlink(args.link)
        if os.path.islink(args.host_link) and os.readlink(args.host_link) == os.ttyname(host_slave):
            os.unlink(args.host_link)
        serial_map([args.link, args.host_link], False)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    def save():
        if args.state:
            with open(args.state + '.tmp', 'w') as f:
                f.write(scanner.state())
            os.replace(args.state + '.tmp', args.state)
    save()
    print('ready', args.link, flush=True)

    buf = bytearray()
    rebooting_until = 0
    while True:
        ready = select.select([master, host], [], [])[0]
        # On the host port, whatever the host sends triggers a read (not in the boot loader): the scanner sends the label's data.
        if host in ready and os.read(host, 4096) and time.time() >= rebooting_until and not args.silent and not scanner.boot:
            os.write(host, scanner.scan_label())
            save()
        if master not in ready:
            continue
        data = os.read(master, 4096)
        if time.time() < rebooting_until or args.silent:
            continue
        buf += data
        for command in (boot_frames(buf) if scanner.boot else frames(buf)):
            if command is None:
                os.write(master, NAK)
                scanner.note(None, NAK)
                continue
            if mute and command[0] == int(mute[0], 16) and scanner.commands.get(command[0], 0) >= int(mute[1]):
                args.silent = True
                break
            boot = scanner.boot
            answer = scanner.handle(*command)
            os.write(master, answer)
            scanner.note(command[0], answer)
            if command[0] == (0x02 if boot else 0x001A):
                scanner.reset()
                rebooting_until = time.time() + scanner.reboot_s
                buf.clear()
            save()


if __name__ == '__main__':
    main()
