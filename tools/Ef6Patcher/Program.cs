// Build tool: patches System.Data.SQLite.EF6 1.0.115.5 from NuGet for System.Data.SQLite 2.x (run by the main build).
// Usage: Ef6Patcher <in System.Data.SQLite.EF6.dll> <System.Data.SQLite.dll 2.x> <out dll>
// Rewrites the one call to SQLiteConnection.ParseConnectionString(string,bool,bool) (gone in SDS 2.x)
// to ParseConnectionString(string,bool,bool,bool strict=false), and the SQL function last_rows_affected()
// (registered only by the old SQLite.Interop native lib) to SQLite's built-in changes().
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

var rp = new ReaderParameters { ReadWrite = false };
var ef = AssemblyDefinition.ReadAssembly(args[0], rp);
var sds = AssemblyDefinition.ReadAssembly(args[1]);
var conn = sds.MainModule.GetType("System.Data.SQLite.SQLiteConnection");
var target = conn.Methods.Single(m => m.Name == "ParseConnectionString" && m.IsStatic && m.Parameters.Count == 4
    && m.Parameters[0].ParameterType.FullName == "System.String");
int n = 0;
foreach (var t in ef.MainModule.GetTypes())
  foreach (var m in t.Methods.Where(m => m.HasBody)) {
    var il = m.Body.GetILProcessor();
    foreach (var ins in m.Body.Instructions.ToList()) {
      if (ins.OpCode == OpCodes.Ldstr && ((string)ins.Operand).Contains("last_rows_affected()")) {
        ins.Operand = ((string)ins.Operand).Replace("last_rows_affected()", "changes()");
        Console.WriteLine($"patched sql literal in {t.FullName}::{m.Name}");
      }
      if (ins.OpCode == OpCodes.Call && ins.Operand is MethodReference mr && mr.Name == "ParseConnectionString"
          && mr.DeclaringType.FullName == "System.Data.SQLite.SQLiteConnection" && mr.Parameters.Count == 3) {
        var newRef = new MethodReference(mr.Name, mr.ReturnType, mr.DeclaringType) { HasThis = false };
        foreach (var p in mr.Parameters) newRef.Parameters.Add(new ParameterDefinition(p.ParameterType));
        newRef.Parameters.Add(new ParameterDefinition(ef.MainModule.TypeSystem.Boolean));
        il.InsertBefore(ins, il.Create(OpCodes.Ldc_I4_0));
        ins.Operand = newRef;
        n++;
        Console.WriteLine($"patched {t.FullName}::{m.Name}");
      }
    }
  }
if (n != 1) { Console.Error.WriteLine($"expected 1 call site, found {n}"); return 1; }
ef.Write(args[2]);
return 0;
