#!/usr/bin/env bash
# Stand-in for the download servers (the Minor Planet Center's comet file, the program's download
# site, the Digitized Sky Survey): serves the static files of stubs/www on 127.0.0.1:8321.
cd "$(dirname "$0")/www" && exec python3 -m http.server 8321 --bind 127.0.0.1
