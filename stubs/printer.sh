#!/bin/bash
# Stand-in for the photo printer (a device): a CUPS queue under its exact name that prints to PDF
# files in the printing user's ~/PDF through cups-pdf. lpadmin refuses names with spaces, so the
# queue is written into printers.conf while CUPS is stopped.
set -e
NAME="MITSUBISHI CP70D Series(USB)"
/etc/init.d/cups stop || true
cat > /etc/cups/printers.conf <<CONF
<DefaultPrinter $NAME>
DeviceURI cups-pdf:/
State Idle
Accepting Yes
</DefaultPrinter>
CONF
cp /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd "/etc/cups/ppd/$NAME.ppd"
/etc/init.d/cups start
