using System;
using Newtonsoft.Json;

namespace AlriRa;

/// <summary>
/// 表示当前应用程序域的属性。
/// </summary>
public static class AppSettings
{
    /// <summary>
    /// 定义 <see cref="AlriRa.AppSettings"/> 类所使用的环境变量名称。
    /// </summary>
    private const string Variable = "FUZI_DOTNET_ENVIRONMENT";

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类使用的官方网站地址。
    /// </summary>
    public static string Web => "https://www.product.example/";

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类使用的远程接口地址。
    /// </summary>
    public static string API { get; }

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类使用的 AlriRa G3 教师远程接口地址。
    /// </summary>
    public static string Teacher { get; }

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类使用的 AlriRa G3 学生远程接口地址。
    /// </summary>
    public static string Student { get; }

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类使用的环境名称。
    /// </summary>
    public static string Environment { get; }

    /// <summary>
    /// 获取一个值，该值指示当前应用程序域运行在开发环境下。
    /// </summary>
    public static bool IsDevelopment => Environment == "Development";

    /// <summary>
    /// 指示当前应用程序域正在运行于测试环境。
    /// </summary>
    public static bool IsTesting => Environment == "Testing";

    /// <summary>
    /// 指示当前应用程序域正在运行于预发布环境。
    /// </summary>
    public static bool IsStaging => Environment == "Staging";

    /// <summary>
    /// 指示当前应用程序域正在运行于生产环境。
    /// </summary>
    public static bool IsProduction => Environment == "Production";

    static AppSettings()
    {
        // Only the user-level environment variable is read; process- and machine-level values are
        // ignored.
        var environment = Environment = System.Environment.GetEnvironmentVariable(Variable, EnvironmentVariableTarget.User);
        switch (environment)
        {
            // Any unset or unknown value, including null, falls back to the production addresses
            // and sets Environment to "Production", so IsProduction is true in that case.
            default:
                API = "https://api.product.example/";
                // API keeps a trailing slash while Teacher and Student do not, in every
                // environment; callers join paths accordingly.
                Teacher = "https://api.product.example";
                Student = "https://student.product.example";
                Environment = "Production";
                break;
            case "Development":
                // Only the development case lets AppContext data override the addresses.
                API = Get("API") ?? "http://10.0.40.11:80/";
                Teacher = Get("Teacher") ?? "http://10.0.40.11:80";
                Student = Get("Student") ?? "http://10.0.40.11:81";
                break;
            case "Testing":
                API = "http://10.0.40.21:80/";
                Teacher = "http://10.0.40.21:80";
                Student = "http://10.0.40.21:81";
                break;
            case "Staging":
                API = "http://203.0.113.106:3080/";
                Teacher = "http://203.0.113.106:3080";
                Student = "http://203.0.113.106:3081";
                break;
        }
    }

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类属性集合中的一个非字符属性值。
    /// </summary>
    /// <typeparam name="T">属性类型。</typeparam>
    /// <param name="name">属性名称。</param>
    /// <param name="defaultValue">属性的默认值。</param>
    /// <returns>非字符属性值。</returns>
    public static T? Get<T>(string name, T? defaultValue = default)
    {
        // Only string data is accepted and then parsed as JSON, so a value of type T stored
        // directly is ignored and returns defaultValue.
        if (AppContext.GetData(name) is not string value)
        {
            return defaultValue;
        }
        return JsonConvert.DeserializeObject<T>(value)!;
    }

    /// <summary>
    /// 获取 <see cref="AlriRa.AppSettings"/> 类属性集合中的一个字符属性值。
    /// </summary>
    /// <param name="name">属性名称。</param>
    /// <param name="defaultValue">属性的默认值。</param>
    /// <returns>字符属性值。</returns>
    public static string? Get(string name, string? defaultValue = default) => AppContext.GetData(name) as string ?? defaultValue;
}
