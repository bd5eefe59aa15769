// Stand-in host: PLC and four LL28 channels (Modbus TCP), two scanners and the MES service,
// driven by commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace StandIn;

public static class Program
{
    public static void Main()
    {
        var modbus = new Dictionary<string, ModbusServer>(StringComparer.OrdinalIgnoreCase);
        modbus["PLC"] = new ModbusServer("PLC", 5020);
        for (int i = 1; i <= 4; i++) modbus["CH" + i] = new ModbusServer("CH" + i, 5020 + i);
        var scanners = new[] { new ScannerServer(5031), new ScannerServer(5032) };
        var mes = new MesServer(8080);
        Console.WriteLine("StandIn: PLC modbus 127.0.0.1:5020, CH1-CH4 5021-5024, scanners 5031 5032, MES http://127.0.0.1:8080/TestWebService.asmx/");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            if (!Run(w, modbus, scanners))
                Console.WriteLine("usage: PLC|CH1..CH4 coil|reg|float ADDR VALUE  |  scan 1|2 CODE");
        }
        Thread.Sleep(Timeout.Infinite);
    }

    static bool Run(string[] w, Dictionary<string, ModbusServer> modbus, ScannerServer[] scanners)
    {
        if (w.Length == 3 && w[0].Equals("scan", StringComparison.OrdinalIgnoreCase))
        {
            if (w[1] != "1" && w[1] != "2") return false;
            scanners[w[1] == "1" ? 0 : 1].Send(w[2]);
            return true;
        }
        if (w.Length != 4 || !modbus.TryGetValue(w[0], out var m)) return false;
        if (!int.TryParse(w[2], out int a) || a < 0 || a >= 100) return false;
        var inv = CultureInfo.InvariantCulture;
        switch (w[1].ToLowerInvariant())
        {
            case "coil":
                if (w[3] != "0" && w[3] != "1") return false;
                lock (m) m.Coils[a] = w[3] == "1";
                return true;
            case "reg":
                if (!int.TryParse(w[3], out int v) || v < 0 || v > 65535) return false;
                lock (m) m.Registers[a] = v;
                return true;
            case "float":
                if (a >= 99 || !float.TryParse(w[3], NumberStyles.Float, inv, out float f)) return false;
                m.SetFloat(a, f);
                return true;
        }
        return false;
    }
}
