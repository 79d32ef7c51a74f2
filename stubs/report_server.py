#!/usr/bin/env python3
"""Stand-in for the vendor's report service (see README), on 127.0.0.1: answers the version
check, the star rating and the report upload that OnlineHandler sends.

Usage: report_server.py PORT CURRENT_VERSION LOWEST_VERSION STORE_FOLDER

Ratings are appended to STORE_FOLDER/ratings.txt; each upload is kept in STORE_FOLDER/<id>/ as
report.txt and fields.txt (one "name=value" line per form field).
"""
import email.parser
import email.policy
import os
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


def version(text):
    return tuple(int(part) for part in text.split('.'))


def check(current, lowest, asked):
    if version(asked) < lowest:
        return 'forbidden'
    if version(asked) < current:
        return 'outdated'
    return ''


def rate(store, rating):
    if rating not in ('1', '2', '3', '4', '5'):
        return 'error'
    with open(os.path.join(store, 'ratings.txt'), 'a') as ratings:
        ratings.write(rating + '\n')
    return 'thanks'


def upload(store, content_type, body):
    form = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
        b'Content-Type: ' + content_type.encode() + b'\r\n\r\n' + body)
    report_id = uuid.uuid4().hex
    folder = os.path.join(store, report_id)
    os.makedirs(folder)
    with open(os.path.join(folder, 'fields.txt'), 'w', encoding='utf-8') as fields:
        for part in form.iter_parts():
            name = part.get_param('name', header='content-disposition')
            if name == 'resultfile':
                with open(os.path.join(folder, 'report.txt'), 'wb') as report:
                    report.write(part.get_payload(decode=True))
            else:
                fields.write(name + '=' + part.get_payload(decode=True).decode('utf-8') + '\n')
    return report_id


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query, keep_blank_values=True)
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if url.path != '/raminatorreport.htm':
            return self.send_error(404)
        if 'check' in query:
            answer = check(self.server.current, self.server.lowest, query['v'][0])
        elif 'rating' in query:
            answer = rate(self.server.store, query['rating'][0])
        elif 'upload' in query:
            answer = upload(self.server.store, self.headers['Content-Type'], body)
        else:
            return self.send_error(400)
        data = answer.encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main(port, current, lowest, store):
    server = ThreadingHTTPServer(('127.0.0.1', int(port)), Handler)
    server.current, server.lowest, server.store = version(current), version(lowest), store
    os.makedirs(store, exist_ok=True)
    print('listening on 127.0.0.1:%d' % server.server_port, flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main(*sys.argv[1:5])
