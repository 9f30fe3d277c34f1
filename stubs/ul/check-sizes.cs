// Build check of the native DAQ stand-in: the sizes of the structs that daqsim.c fills equal
// Marshal.SizeOf of the managed structs that 004_EvbeTix declares for them. 004_EvbeTix's build
// runs it with Mono's csharp shell (which imports System) after compiling EvbeTix.dll.
using System.Runtime.InteropServices;
using EvbeTix;

class DaqSim
{
    [DllImport("libdaqsim.so")]
    public static extern int daqsim_sizeof(int which);
}

Type[] types = { typeof(GalsarenDaq.ResourceInfo), typeof(GalsarenDaq.FunctionInfo), typeof(GalsarenDaq.PortInfo),
    typeof(GalsarenDaq.CounterOutputClockInfo), typeof(DaqDevInfoApi.DaqDeviceDescriptor) };
int mismatches = 0;
for (int i = 0; i < types.Length; i++)
{
    int managed = Marshal.SizeOf(types[i]), native = DaqSim.daqsim_sizeof(i);
    if (managed != native)
    {
        Console.WriteLine("check-sizes.cs: " + types[i].Name + " is " + managed + " bytes managed, " + native + " native");
        mismatches++;
    }
}
Environment.Exit(mismatches == 0 ? 0 : 1);
