#!/usr/bin/env bash
# 替身：代替产品的安装程序。
# 用法: stubs/install.sh 安装目录 版本号
# 把 WMS.exe 的替身编译到安装目录，写入升级工具读取的注册表值
# （SOFTWARE\EVMETOR\产品名 下的 Version，产品卸载项的 InstallLocation），再启动 WMS.exe。
# 产品名与产品ID取自 src/App.config。需要 cc 与 Mono 的 csharp，写 HKEY_LOCAL_MACHINE 需要 root。
set -eu
dir=$(mkdir -p "$1" && cd "$1" && pwd)
version=$2
here=$(cd "$(dirname "$0")" && pwd)
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$here/../src/App.config"; }
cc -o "$dir/WMS.exe" "$here/WMS.c"
csharp -e "
var hklm = @\"HKEY_LOCAL_MACHINE\SOFTWARE\\\";
var uninstall = Environment.Is64BitOperatingSystem ? @\"Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\\\" : @\"Microsoft\Windows\CurrentVersion\Uninstall\\\";
Microsoft.Win32.Registry.SetValue(hklm + @\"EVMETOR\\$(setting ProductName)\", \"Version\", \"$version\");
Microsoft.Win32.Registry.SetValue(hklm + uninstall + @\"$(setting ProductID)\", \"InstallLocation\", @\"$dir\");
"
cd "$dir" && setsid ./WMS.exe >/dev/null 2>&1 < /dev/null &
echo "WMS $version installed in $dir"
