#!/usr/bin/python3
"""Stand-in for the program owners' FTP server: a real FTP server (pyftpdlib, Debian's
python3-pyftpdlib) serving one folder to one user on 127.0.0.1.

Usage: /usr/bin/python3 stubs/ftpserver.py FOLDER USER PASSWORD PORT

Mono's FtpWebRequest sends SIZE before switching to binary type; the usual Windows servers
answer it in either mode, so this one does too. Nothing else is changed.
"""
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        mode, self._current_type = self._current_type, "i"
        try:
            return super().ftp_SIZE(path)
        finally:
            self._current_type = mode


def main():
    folder, user, password, port = sys.argv[1:5]
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, folder, perm="elradfmwMT")
    Handler.authorizer = authorizer
    FTPServer(("127.0.0.1", int(port)), Handler).serve_forever()


if __name__ == "__main__":
    main()
