// Installer of the native DAQ stand-in's registry data: writes the keys and values of
// registry.reg through the registry API, as the driver's installer would, into Mono's registry
// (HKEY_CURRENT_USER under ~/.mono/registry; HKEY_LOCAL_MACHINE in Mono's machine store, which
// takes write access there: without it those keys are left out with a note, and ULPropsInfo
// then reads ULProps.txt from the working folder). 004_EvbeTix's build runs it with Mono's
// csharp shell (which imports System); DAQSIM_DIR is the install folder (stubs/ul/).
using System.IO;
using Microsoft.Win32;

string dir = Environment.GetEnvironmentVariable("DAQSIM_DIR");
bool machineWritable = true;
try
{
    Registry.LocalMachine.CreateSubKey("Software\\daqsim install probe").Close();
    Registry.LocalMachine.DeleteSubKey("Software\\daqsim install probe");
}
catch (Exception e)
{
    machineWritable = false;
    Console.WriteLine("install.cs: the HKEY_LOCAL_MACHINE keys are left out: " + e.Message);
}
RegistryKey key = null;
foreach (string raw in File.ReadAllLines(Path.Combine(dir, "registry.reg")))
{
    string line = raw.Trim();
    if (line.StartsWith("["))
    {
        if (key != null) key.Close();
        string name = line.Trim('[', ']');
        int slash = name.IndexOf('\\');
        bool machine = name.Substring(0, slash) == "HKEY_LOCAL_MACHINE";
        key = machine && !machineWritable ? null
            : (machine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(name.Substring(slash + 1));
    }
    else if (line.StartsWith("\"") && key != null)
    {
        int eq = line.IndexOf("\"=");
        string valueName = line.Substring(1, eq - 1), data = line.Substring(eq + 2);
        if (data.StartsWith("hex:"))
            key.SetValue(valueName, Array.ConvertAll(data.Substring(4).Split(','), b => Convert.ToByte(b, 16)));
        else
            key.SetValue(valueName, data.Trim('"').Replace("%INSTALLDIR%", dir));
    }
}
if (key != null) key.Close();
