// Stand-in for the production-tracking (MES) web service:
// check-in, result and item calls, answered from what it has been told.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn;

public class MesServer : IDisposable
{
    public readonly HashSet<string> CheckedIn = new HashSet<string>();
    public readonly Dictionary<string, string> Results = new Dictionary<string, string>();
    public readonly List<string> Calls = new List<string>();
    public readonly List<string> Items = new List<string>();

    readonly HttpListener listener = new HttpListener();

    public MesServer(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/TestWebService.asmx/");
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    void Loop()
    {
        while (listener.IsListening)
        {
            try { Serve(listener.GetContext()); }
            catch (Exception) { }
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        string method = ctx.Request.Url.AbsolutePath;
        method = method.Substring(method.LastIndexOf('/') + 1);
        string body;
        using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
        Console.WriteLine($"MES {method} {body}");

        int status = 200;
        string answer;
        lock (this) answer = Decide(method, body, ref status);
        Console.WriteLine($"MES -> {answer}");

        var bytes = Encoding.UTF8.GetBytes(answer);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    string Decide(string method, string body, ref int status)
    {
        string barcode = "";
        JObject o = null, items = null;
        try
        {
            o = JObject.Parse(body);
            if (method == "AutoSubmitTestItem")
            {
                items = JObject.Parse((string)o["josnData"]);
                barcode = (string)items["barcode"] ?? "";
            }
            else barcode = (string)o["barcode"] ?? "";
        }
        catch (Exception) { }
        Calls.Add($"{method} {barcode}");

        switch (method)
        {
            case "AutoVerificationTestSN":
                if (o == null) return No("数据格式错误");
                if (barcode == "") return No("条码为空");
                if (Results.TryGetValue(barcode, out var r) && r == "OK") return No("条码已测试合格:" + barcode);
                CheckedIn.Add(barcode);
                return Yes("入站成功");
            case "AutoSubmitTestResults":
                if (o == null) return No("数据格式错误");
                if (!CheckedIn.Contains(barcode)) return No("条码未入站");
                Results[barcode] = (string)o["result"] ?? "";
                return Yes("结果已保存");
            case "AutoSubmitTestItem":
                if (items == null) return No("数据格式错误");
                if (!Results.ContainsKey(barcode)) return No("无测试结果");
                Items.Add((string)o["josnData"]);
                return Yes("测试项已保存");
            default:
                status = 404;
                return No("方法不存在");
        }
    }

    static string Yes(string msg) => new JObject { ["result"] = "OK", ["message"] = msg }.ToString(Newtonsoft.Json.Formatting.None);
    static string No(string msg) => new JObject { ["result"] = "NG", ["message"] = msg }.ToString(Newtonsoft.Json.Formatting.None);

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (Exception) { }
    }
}
