// Stand-in for the CAD host program: it loads the subassembly library named by its first
// argument, creates the subassembly by reflection and calls the methods named by the rest, in order.
using System;
using System.Reflection;

static class Host
{
    static void Main(string[] args)
    {
        Type type = Assembly.LoadFrom(args[0]).GetType("Subassembly.Graben_verbaut_Bettungstyp_2_variabel_V2021", true);
        object subassembly = Activator.CreateInstance(type);
        for (int i = 1; i < args.Length; i++)
            type.GetMethod(args[i]).Invoke(subassembly, null);
    }
}
