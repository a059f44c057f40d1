"""cards.py - the card description file shared by the pacmd and amixer stand-ins.

The file is named by $MELMEZO_SOUND_CARDS (default /var/lib/melmezo/sound-cards, which
install.sh fills from cards.example). Its format:
  [card N]                 a card; N is its ALSA card number
  key = value              the card's PulseAudio properties (alsa.card_name, device.vendor.name, ...)
  [control ID NAME]        a mixer control of the card above, with its numid and name
  type = INTEGER | BOOLEAN | ENUMERATED
  min = 0, max = 87, step = 0      (INTEGER)
  items = Mic, Line                (ENUMERATED)
  values = 60,60                   (on/off for BOOLEAN, item numbers for ENUMERATED)
Blank lines and lines starting with # are ignored. amixer cset writes the new values back.
"""
import os

PATH = os.environ.get("MELMEZO_SOUND_CARDS", "/var/lib/melmezo/sound-cards")


def load():
    """Returns (lines, cards); a card is {num, props, controls}, a control {id, name, fields, line}."""
    with open(PATH) as f:
        lines = f.read().splitlines()
    cards, section = [], None
    for i, raw in enumerate(lines):
        line = raw.strip()
        if not line or line.startswith("#"):
            continue
        if line.startswith("[card "):
            section = {"num": int(line[6:-1]), "props": [], "controls": []}
            cards.append(section)
        elif line.startswith("[control "):
            cid, name = line[9:-1].split(" ", 1)
            section = {"id": int(cid), "name": name, "fields": {}, "line": None}
            cards[-1]["controls"].append(section)
        else:
            key, value = [s.strip() for s in line.split("=", 1)]
            if "props" in section:
                section["props"].append((key, value))
            else:
                section["fields"][key] = value
                if key == "values":
                    section["line"] = i
    return lines, cards


def find(cards, num):
    for card in cards:
        if card["num"] == num:
            return card
    return None


def save(lines):
    """Replaces the file in one step, so a reader never sees it half written."""
    with open(PATH + ".new", "w") as f:
        f.write("\n".join(lines) + "\n")
    os.replace(PATH + ".new", PATH)
