#!/usr/bin/env python3
"""STAND-IN for the MIS portal of ependyseis.gr (https://www.ependyseis.gr/mis/), which can't be reached here.

It serves, under /mis/, only the part of the portal that frmMain.cs drives: the sign-in, call 208, the list
of the user's applications, the application and its menu, and the pages of steps 03, 04 and 08 with the
elements that the program looks up. It keeps in memory what the browser sends (each sign-in, each saved
form, each uploaded document), prints each as one JSON line on standard output, and answers
GET /mis/records with all of them as JSON.

    python3 stubs/mis/server.py [PORT]      (PORT defaults to 8089; bound to 127.0.0.1)

The program's setting mUrl is then http://127.0.0.1:PORT/mis/. Standard library only.
"""
import html
import json
import re
import sys
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

# The portal's choices, code and label, for each kind of select. A field is a select when its name, less digits, is here.
CHOICES = {
    "IntVal": [("1", "Ναι"), ("2", "Όχι"), ("3", "Δεν απαιτείται")],
    "Location": [("9101", "Δ. Λαρισαίων"), ("9102", "Δ. Τυρνάβου"), ("9103", "Δ. Αγιάς")],
    "GenCode": [("1", "Πεδινή"), ("2", "Ημιορεινή"), ("3", "Ορεινή")],
    "Code": [("910101", "Κ. Λάρισας"), ("910201", "Κ. Τυρνάβου"), ("910301", "Κ. Αγιάς")],
    "ProductionType": [("11", "Σιτάρι"), ("12", "Βαμβάκι"), ("21", "Αιγοπρόβατα"), ("31", "Μελίσσια"), ("41", "Χοίροι")],
    "ProductionMethod": [("1", "Συμβατική"), ("2", "Βιολογική"), ("3", "Ολοκληρωμένη")],
    "DocumentCode": [("101", "Άδεια λειτουργίας"), ("102", "Τεχνική μελέτη"), ("103", "Λοιπά έγγραφα")],
}

MENU = [("03", "ΕΙΔΙΚΑ ΣΤΟΙΧΕΙΑ"), ("04", "ΣΤΟΙΧΕΙΑ ΓΕΩΡΓΙΚΗΣ ΕΚΜΕΤΑΛΛΕΥΣΗΣ"),
        ("08", "ΠΙΝΑΚΑΣ ΣΥΝΗΜΜΕΝΩΝ ΕΓΓΡΑΦΩΝ/ΑΠΟΔΟΧΗ ΟΡΩΝ ΚΑΙ ΠΡΟΫΠΟΘΕΣΕΩΝ")]

INTS = ["IntVal%d" % i for i in range(1, 11)]
FARM = ["FarmCode", "Location", "CattleCount", "ProductionMethod", "ProductionType"]
# (step, page, tab): title, fields, whether it is a list of rows (else one form).
FORMS = {
    ("03", "1", "td0"): ("Άδειες λειτουργίας", ["DateVal1"] + INTS, False),
    ("03", "3", "td0"): ("Ζώα", INTS[:9] + ["DecVal%d" % i for i in range(1, 8)], False),
    ("04", "3", "td0"): ("Φυτική παραγωγή", ["Location", "GenCode", "Code", "Surface", "OwnershipPct",
                                             "ProductionType", "ProductionMethod", "NewCaltivation"], True),
    ("04", "3", "td1"): ("Ζωική παραγωγή", ["FarmCode", "Location", "GenCode", "Code", "CattleCount",
                                            "ProductionType", "ProductionMethod"], True),
    ("04", "3", "td2"): ("Μελισσοκομικά", FARM, True),
    ("04", "3", "td3"): ("Χοιροτροφεία", FARM, True),
    ("08", "1", "td1"): ("Πηγές πληροφόρησης", INTS[:5], False),
}
DOC = "step8_uwtContainer__ctl0_tab8_1_"
DOC_FIELDS = ["cmbADS_DocumentCode", "txtADS_Description", "txtADS_Comments"]

RECORDS = []
SESSIONS = {}

SCRIPT = """
function openEdit() { document.getElementById('editTable').style.display = ''; }
function save(step, page, tab) {
  var fields = {};
  document.querySelectorAll('#editTable td[class]').forEach(function (td) {
    var c = td.querySelector('input, select'); if (c) fields[td.className] = c.value; });
  var x = new XMLHttpRequest(); x.open('POST', '/mis/save', false);
  x.send(JSON.stringify({step: step, page: page, tab: tab, fields: fields}));
  document.getElementById('panel').innerHTML = x.responseText;
}
function openTab(step, page, tab) {
  var info = document.getElementById('loadingInfo'); info.style.display = '';
  var x = new XMLHttpRequest(); x.open('GET', '/mis/panel?s=' + step + '&p=' + page + '&t=' + tab);
  x.onload = function () { document.getElementById('panel').innerHTML = x.responseText; info.style.display = 'none'; };
  x.send();
}
function showTab(tab) {
  ['td0', 'td1'].forEach(function (t) { document.getElementById('tab_' + t).style.display = t == tab ? '' : 'none'; });
}
function addDoc() {
  var n = document.querySelectorAll('#$DOCtablePanel tr').length - 1;
  document.getElementById('newDoc').innerHTML = NEW_ROW.split('{p}').join('$DOCmyListView_ctrl' + n + '_');
}
function insertDoc(p) {
  var form = new FormData();
  $FIELDS.forEach(function (n) { form.append(n, document.getElementById(p + n).value); });
  var file = document.getElementById(p + 'fileUpload').files[0];
  if (file) form.append('fileUpload', file);
  var x = new XMLHttpRequest(); x.open('POST', '/mis/upload', false); x.send(form);
  document.getElementById('$DOCtablePanel').tBodies[0].insertAdjacentHTML('beforeend', x.responseText);
  document.getElementById('newDoc').innerHTML = '';
}
""".replace("$DOC", DOC).replace("$FIELDS", json.dumps(DOC_FIELDS))


def esc(value):
    return html.escape(str(value))


def control(name, attrs=""):
    choices = CHOICES.get(name.rstrip("0123456789"))
    if choices is None:
        return '<input type="text"%s>' % attrs
    options = "".join('<option value="%s">%s</option>' % (esc(c), esc(l)) for c, l in choices)
    return '<select%s><option value=""></option>%s</select>' % (attrs, options)


def page(body):
    return ('<!DOCTYPE html><html><head><meta charset="utf-8"><title>MIS - ependyseis.gr (stand-in)</title>'
            '<script>%s</script></head><body>%s</body></html>' % (SCRIPT, body))


def login_page(message=""):
    return page('<form method="post" action="/mis/"><p>%s</p>'
                '<input id="LoginControl1_txtLoginName" name="name">'
                '<input id="LoginControl1_txtPassword" name="password" type="password">'
                '<input id="LoginControl1_btnLogin" type="submit" value="Είσοδος"></form>' % esc(message))


def panel(step, pg, tab):
    """The form of one page or tab: #dataTable lists what was saved, #editTable takes a new entry."""
    title, fields, is_list = FORMS[(step, pg, tab)]
    saved = [r["fields"] for r in RECORDS if r["type"] == "form" and (r["step"], r["page"], r["tab"]) == (step, pg, tab)]
    if is_list:
        button, foot = "", ('<tfoot><tr><td class="addnew-button">'
                            '<button type="button" onclick="openEdit()">Προσθήκη</button></td></tr></tfoot>')
    else:
        saved, foot = saved[-1:] or [{}], ""
        button = '<button type="button" onclick="openEdit()">Επεξεργασία</button>'
    rows = "".join("<tr>%s<td>%s</td></tr>" % ("".join("<td>%s</td>" % esc(r.get(f, "")) for f in fields), button)
                   for r in saved)
    edit = "".join('<tr><th>%s</th><td class="%s">%s</td></tr>' % (f, f, control(f)) for f in fields)
    return ('<h3>%s</h3><table id="dataTable"><thead><tr>%s<th></th></tr></thead><tbody>%s</tbody>%s</table>'
            '<table id="editTable" style="display:none">%s<tr><td class="update-button">'
            '<button type="button" onclick="save(\'%s\', \'%s\', \'%s\')">Ενημέρωση</button></td></tr></table>'
            % (title, "".join("<th>%s</th>" % f for f in fields), rows, foot, edit, step, pg, tab))


def document_row(record):
    return "<tr>%s<td>%s</td><td>%d</td></tr>" % (
        "".join("<td>%s</td>" % esc(record["fields"][f]) for f in DOC_FIELDS), esc(record["file"]), record["size"])


def step_page(step, pg):
    nav = ('<a id="naviImage1" href="/mis/menu">Μενού</a> '
           '<a id="naviImage3" href="/mis/step?s=%s&p=3">Σελίδα 3</a><hr>' % step)
    if step == "04" and pg == "3":
        tabs = "".join('<span id="step42_uwtContainertd%d" onclick="openTab(\'04\', \'3\', \'td%d\')">[%s]</span> '
                       % (i, i, FORMS[("04", "3", "td%d" % i)][0]) for i in range(4))
        return page(nav + tabs + '<div id="loadingInfo">Φόρτωση...</div><div id="panel"></div>'
                    "<script>openTab('04', '3', 'td0')</script>")
    if step == "08" and pg == "1":
        new_row = (control("DocumentCode", ' id="{p}cmbADS_DocumentCode"') + '<input type="text" id="{p}txtADS_Description">'
                   '<input type="text" id="{p}txtADS_Comments"><input type="file" id="{p}fileUpload">'
                   '<button type="button" id="{p}ibtnInsert" onclick="insertDoc(\'{p}\')">Καταχώρηση</button>')
        docs = "".join(document_row(r) for r in RECORDS if r["type"] == "document")
        return page(nav + '<span id="step8_uwtContainertd0" onclick="showTab(\'td0\')">[Συνημμένα]</span> '
                    '<span id="step8_uwtContainertd1" onclick="showTab(\'td1\')">[Πηγές πληροφόρησης]</span>'
                    '<div id="tab_td0"><table id="%stablePanel"><tbody><tr><th>Κωδικός</th><th>Περιγραφή</th>'
                    '<th>Σχόλια</th><th>Αρχείο</th><th>Bytes</th></tr>%s</tbody></table><div id="newDoc"></div>'
                    '<input type="button" id="%sbtnAdd" value="Προσθήκη" onclick="addDoc()"></div>'
                    '<div id="tab_td1" style="display:none"><div id="panel">%s</div></div>'
                    '<script>var NEW_ROW = %s;</script>' % (DOC, docs, DOC, panel("08", "1", "td1"), json.dumps(new_row)))
    if (step, pg, "td0") in FORMS:
        return page(nav + '<div id="panel">%s</div>' % panel(step, pg, "td0"))
    return page(nav + "<p>Βήμα %s, σελίδα %s</p>" % (esc(step), esc(pg)))


def multipart(content_type, body):
    """name: (file name or None, bytes) for each part of a multipart/form-data body."""
    boundary = content_type.split("boundary=")[1].encode()
    parts = {}
    for part in body.split(b"--" + boundary)[1:-1]:
        head, _, data = part[2:].partition(b"\r\n\r\n")
        disposition = dict(re.findall(r'(\w+)="([^"]*)"', head.decode("utf-8")))
        parts[disposition["name"]] = (disposition.get("filename"), data[:-2])
    return parts


class Portal(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def send(self, body, status=200, content_type="text/html; charset=utf-8", headers=()):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        for name, value in headers:
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(data)

    def user(self):
        sid = re.search(r"sid=(\w+)", self.headers.get("Cookie", ""))
        return SESSIONS.get(sid.group(1)) if sid else None

    def record(self, **record):
        record.setdefault("user", self.user())
        RECORDS.append(record)
        print(json.dumps(record, ensure_ascii=False), flush=True)
        return record

    def do_GET(self):
        url = urlsplit(self.path)
        path, query = url.path, {k: v[0] for k, v in parse_qs(url.query).items()}
        if path == "/mis/records":
            return self.send(json.dumps(RECORDS, ensure_ascii=False), content_type="application/json; charset=utf-8")
        if not path.startswith("/mis/"):
            return self.send("Not found", 404)
        user = self.user()
        if user is None:
            return self.send(login_page())
        if path == "/mis/":
            return self.send(page("<p>MIS - %s</p>" % esc(user)))
        if path == "/mis/SAMIS/Common/Controls/SubmissionCallInfo/sbel_additional.list":
            return self.send(page('<p>Πρόσκληση %s</p><input type="button" value="Συνέχεια" '
                                  'onclick="location.href=\'/mis/list?callid=%s\'">'
                                  % (esc(query.get("callid", "")), esc(query.get("callid", "")))))
        if path == "/mis/list":
            return self.send(page('<table><tr id="Indexselect1xuwgListIndex_r_0"><td>'
                                  '<a href="/mis/app?id=1">Αίτηση 1 - %s</a></td></tr></table>' % esc(user)))
        if path == "/mis/app":
            return self.send(page('<span class="cspbItm" onclick="location.href=\'/mis/menu\'">Επεξεργασία</span>'))
        if path == "/mis/menu":
            return self.send(page("<table>%s</table>" % "".join(
                '<tr><td class="formLabelStyle"><a href="/mis/step?s=%s&p=1">%s</a></td></tr>' % m for m in MENU)))
        if path == "/mis/step":
            return self.send(step_page(query.get("s"), query.get("p")))
        if path == "/mis/panel":
            return self.send(panel(query["s"], query["p"], query["t"]))
        self.send("Not found", 404)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        path = urlsplit(self.path).path
        if path == "/mis/":
            form = {k: v[0] for k, v in parse_qs(body.decode("utf-8")).items()}
            if not form.get("name") or not form.get("password"):
                return self.send(login_page("Λάθος όνομα χρήστη ή κωδικός πρόσβασης"))
            sid = uuid.uuid4().hex
            SESSIONS[sid] = form["name"]
            self.record(type="signin", user=form["name"])
            return self.send("", 303, headers=[("Set-Cookie", "sid=%s; Path=/" % sid), ("Location", "/mis/")])
        if self.user() is None:
            return self.send("Not signed in", 403)
        if path == "/mis/save":
            data = json.loads(body.decode("utf-8"))
            self.record(type="form", step=data["step"], page=data["page"], tab=data["tab"], fields=data["fields"])
            return self.send(panel(data["step"], data["page"], data["tab"]))
        if path == "/mis/upload":
            parts = multipart(self.headers["Content-Type"], body)
            name, data = parts.get("fileUpload", ("", b""))
            record = self.record(type="document", fields={f: parts[f][1].decode("utf-8") for f in DOC_FIELDS},
                                 file=name, size=len(data))
            return self.send(document_row(record))
        self.send("Not found", 404)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
    print("MIS stand-in on http://127.0.0.1:%d/mis/" % port, flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), Portal).serve_forever()
