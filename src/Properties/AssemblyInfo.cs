using LORDELIX.Reflection;

// NI.dll 的程序集版本说明，最后说明的版本必须与程序集版本一致(AssemblyWork.CheckCodeReadme)。
[assembly: VersionReadme("1.0.0.0", "2026-12-13", "开发者", "首个可构建的版本：增加项目文件及缺少的Reflector、DataConvert、OSMethod类。")]
