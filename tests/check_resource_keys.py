#!/usr/bin/env python3
"""Lists the Viewer's resource keys used (FindResource/TryFindResource in C#, Static/DynamicResource in XAML)
and defined (x:Key in XAML); prints the used keys defined nowhere and exits 1 when there is one."""
import glob, os, re, sys
src = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Viewer", "src")
used, defined = {}, set()
for path in glob.glob(os.path.join(src, "**", "*.*"), recursive=True):
    if "Selnevel" in path or not path.endswith((".cs", ".xaml")):
        continue
    text = open(path, encoding="utf-8", errors="replace").read()
    pattern = r'(?:FindResource\s*\(\s*|ShowResourceString\([^;]*?)"(\w+)"\s*[),]' if path.endswith(".cs") else r'\{(?:Static|Dynamic)Resource\s+(\w+)\s*\}'
    for key in re.findall(pattern, text):
        used.setdefault(key, os.path.relpath(path, src))
    if path.endswith(".xaml"):
        defined.update(re.findall(r'x:Key="(\w+)"', text))
missing = sorted(k for k in used if k not in defined)
print("resource keys: %d used, %d defined, %d missing" % (len(used), len(defined), len(missing)))
for key in missing:
    print("  missing: %s (used in %s)" % (key, used[key]))
sys.exit(1 if missing else 0)
