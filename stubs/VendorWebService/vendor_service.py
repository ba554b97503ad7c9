# Stand-in for the vendors' order web service, which cannot be had here: answers status and
# tracking requests for vendor orders from a JSON data file.
#   /usr/bin/python3 vendor_service.py PORT DATAFILE
# GET /orders?vendor=NAME&po=PURCHASEORDERNO  ->  200 {"vendorOrderNo", "status", "tracking": [{"carrier", "trackingNo", "shipDate"}]}
#                                               404 {"error": "..."} for an order the vendor does not know
# The data file: {"orders": [{"vendor": ..., "purchaseOrderNo": ..., "vendorOrderNo": ..., "status": ..., "tracking": [...]}]}
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

DATA_FILE = sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        vendor = query.get("vendor", [""])[0]
        po = query.get("po", [""])[0]
        if url.path != "/orders" or not vendor or not po:
            return self.answer(400, {"error": "A vendor and a purchase order number are required."})
        with open(DATA_FILE) as f:
            orders = json.load(f).get("orders", [])
        for order in orders:
            if order.get("vendor", "").lower() == vendor.lower() and order.get("purchaseOrderNo") == po:
                return self.answer(200, {"vendorOrderNo": order.get("vendorOrderNo", ""), "status": order.get("status", ""),
                                         "tracking": order.get("tracking", [])})
        self.answer(404, {"error": "Vendor %s has no order for purchase order %s." % (vendor, po)})

    def answer(self, code, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        sys.stderr.write("vendor service: " + (fmt % args) + "\n")


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
