#!/usr/bin/env python3
"""Generates the EddWrapperXProto message classes that src/EddWrapperXProto does not declare by hand.

The wire schema is the FileDescriptorProto embedded in src/EddWrapperXProto/EddWrapperXPReflection.cs.
It is wrapped as a FileDescriptorSet and fed to protoc from the NuGet package Google.Protobuf.Tools;
of protoc's output only the top-level types not declared in the other files of src/EddWrapperXProto
are kept, in src/EddWrapperXProto/EddWrapperXP.Generated.g.cs.
Run from anywhere: python3 038_Velledex/tools/generate_messages.py
"""
import base64, glob, os, platform, re, subprocess, tempfile

VERSION = "3.36.2"
HERE = os.path.dirname(os.path.abspath(__file__))
PROTO_DIR = os.path.join(HERE, "..", "src", "EddWrapperXProto")
OUT = os.path.join(PROTO_DIR, "EddWrapperXP.Generated.g.cs")


def protoc(tmp):
    arch = {"x86_64": "linux_x64", "aarch64": "linux_aarch64", "arm64": "linux_aarch64"}[platform.machine()]
    path = os.path.expanduser(f"~/.nuget/packages/google.protobuf.tools/{VERSION}/tools/{arch}/protoc")
    if not os.path.exists(path):
        proj = os.path.join(tmp, "fetch.csproj")
        with open(proj, "w") as f:
            f.write('<Project Sdk="Microsoft.NET.Sdk"><PropertyGroup><TargetFramework>net48</TargetFramework>'
                    f'</PropertyGroup><ItemGroup><PackageDownload Include="Google.Protobuf.Tools" Version="[{VERSION}]" />'
                    '</ItemGroup></Project>')
        subprocess.run(["dotnet", "restore", proj], check=True)
    os.chmod(path, 0o755)
    return path


def descriptor_set(tmp):
    src = open(os.path.join(PROTO_DIR, "EddWrapperXPReflection.cs")).read()
    start = src.index("FromBase64String(")
    data = base64.b64decode("".join(re.findall(r'"([^"]*)"', src[start:src.index("));", start)])))
    n, size = len(data), b""
    while True:  # FileDescriptorSet { repeated FileDescriptorProto file = 1; }
        size += bytes([(n & 0x7F) | (0x80 if n > 0x7F else 0)])
        n >>= 7
        if not n:
            break
    path = os.path.join(tmp, "EddWrapperXP.desc")
    open(path, "wb").write(b"\x0a" + size + data)
    return path


def main():
    with tempfile.TemporaryDirectory() as tmp:
        subprocess.run([protoc(tmp), "--descriptor_set_in=" + descriptor_set(tmp), "--csharp_out=" + tmp,
                        "EddWrapperXP.proto"], check=True)
        lines = open(os.path.join(tmp, "EddWrapperXP.cs")).read().split("\n")
    declared = set()
    for f in glob.glob(os.path.join(PROTO_DIR, "*.cs")):
        if os.path.abspath(f) != os.path.abspath(OUT):
            declared |= set(re.findall(r"\b(?:class|enum)\s+(\w+)", open(f).read()))
    kept, block, name = [], [], None
    for line in lines[lines.index("namespace EddWrapperXProto {") + 1:]:
        top = re.match(r"^  \S", line) and not re.match(r"^  #(end)?region", line)
        if not block and not top:
            continue
        block.append(line)
        m = re.match(r"^  public (?:static |sealed )?(?:partial )?(?:class|enum) (\w+)", line)
        if m:
            name = m.group(1)
        if line == "  }":
            if name not in declared:
                kept.extend(block + [""])
            block, name = [], None
    header = lines[:lines.index("namespace EddWrapperXProto {") + 1]
    header.insert(3, "//     Only the messages not declared by hand in this folder; made by 038_Velledex/tools/generate_messages.py.")
    with open(OUT, "w") as f:
        f.write("\n".join(header + [""] + kept + ["}", "", "#endregion Designer generated code", ""]))


if __name__ == "__main__":
    main()
