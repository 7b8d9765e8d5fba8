using System;
using System.IO;

namespace HEALER
{
    // 코드에 적힌 Windows 폴더(C:\Healer, C:\LS_SEC\xingAPI)를 이 PC의 폴더로 돌리는 설정.
    // 환경변수 HEALER_DIR / XINGAPI_DIR 가 없으면 적힌 경로를 그대로 쓴다.
    public static class LocalPath
    {
        public static string Map(string winPath)
        {
            if (winPath == null) return null;
            string mapped = Replace(winPath, @"C:\Healer", "HEALER_DIR");
            if (ReferenceEquals(mapped, winPath)) mapped = Replace(winPath, @"C:\LS_SEC\xingAPI", "XINGAPI_DIR");
            return mapped;
        }

        private static string Replace(string winPath, string prefix, string envName)
        {
            string dir = Environment.GetEnvironmentVariable(envName);
            if (string.IsNullOrEmpty(dir) || !winPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return winPath;
            string rest = winPath.Substring(prefix.Length).TrimStart('\\');
            return rest.Length == 0 ? dir : Path.Combine(dir, rest.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
