#!/usr/bin/env bash
# Installs Mono (it runs the net48 build here) when it is missing.
if ! command -v mono >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
