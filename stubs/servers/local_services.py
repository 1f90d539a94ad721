#!/usr/bin/env python3
# Stand-in for the servers the program talks to (update metadata and changelog, error-report
# receiver, project-upload receiver, map tiles), on this machine only (127.0.0.1).
#   GET  /update/latest.xml      update metadata   (file <root>/update/latest.xml)
#   GET  /update/changelog.csv   release notes     (file <root>/update/changelog.csv)
#   GET  /update/<file>          the installer named in latest.xml
#   POST /errorreport            stores the report zip in <root>/errorreports/<X-Report-Name>
#   POST /upload                 stores the project in <root>/uploads/<X-File-Name> (+ .json with the ids)
#   GET  /tiles/<z>/<x>/<y>.png  a plain 256x256 tile
# Usage: python3 local_services.py [--port 8765] [--root DIR]
# The program reaches it through AppSettings.xml (/Services/UpdaterMetadataUrl, ChangelogUrl,
# ErrorReportUrl, MapTileUrl), the -updaterMetadataUrl option and ZENNORIO_UPLOAD_URL.
import argparse, json, os, re, struct, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def plain_png(size=256, rgb=(232, 236, 228)):
    row = b'\x00' + bytes(rgb) * size
    raw = zlib.compress(row * size)
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', size, size, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', raw) + chunk(b'IEND', b''))


TILE = plain_png()


class Handler(BaseHTTPRequestHandler):
    root = '.'

    def safe_name(self, name, default):
        name = os.path.basename(name or '')
        return name if re.fullmatch(r'[\w.\-]+', name or '') else default

    def send(self, code, body=b'', kind='text/plain'):
        self.send_response(code)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = self.path.split('?', 1)[0]
        if re.fullmatch(r'/tiles/\d+/\d+/\d+\.png', path):
            return self.send(200, TILE, 'image/png')
        m = re.fullmatch(r'/update/([\w.\-]+)', path)
        if m:
            file_path = os.path.join(self.root, 'update', m.group(1))
            if os.path.isfile(file_path):
                with open(file_path, 'rb') as f:
                    return self.send(200, f.read(), 'application/octet-stream')
        self.send(404, b'not found')

    def do_POST(self):
        path = self.path.split('?', 1)[0]
        body = self.rfile.read(int(self.headers.get('Content-Length', '0')))
        if path == '/errorreport':
            folder = os.path.join(self.root, 'errorreports')
            name = self.safe_name(self.headers.get('X-Report-Name'), 'report.zip')
        elif path == '/upload':
            folder = os.path.join(self.root, 'uploads')
            name = self.safe_name(self.headers.get('X-File-Name'), 'project.f3d')
        else:
            return self.send(404, b'not found')
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, name), 'wb') as f:
            f.write(body)
        if path == '/upload':
            with open(os.path.join(folder, name + '.json'), 'w') as f:
                json.dump({'projectId': self.headers.get('X-Project-Id'), 'creatorId': self.headers.get('X-Creator-Id')}, f)
        self.send(200, b'ok')

    def log_message(self, fmt, *args):
        print('%s %s' % (self.command, self.path), flush=True)


if __name__ == '__main__':
    parser = argparse.ArgumentParser()
    parser.add_argument('--port', type=int, default=8765)
    parser.add_argument('--root', default=os.path.join(os.path.dirname(os.path.abspath(__file__)), 'data'))
    args = parser.parse_args()
    Handler.root = args.root
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    print('serving on http://127.0.0.1:%d (root %s)' % (args.port, args.root), flush=True)
    server.serve_forever()
