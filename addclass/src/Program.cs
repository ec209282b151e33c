using System;

namespace addclass
{
class Program
{
 public static void Main(string[] args)
 {
   // The loop runs until the end of input; each pass reads one command line and dispatches it.
   string ss="";
   BlockLists.bSetNullTable(0);
   BlockLists.bSetNullTable(1);
   while (true)
   {
     Console.Write("com<");
     ss = Console.ReadLine();
     if (ss == null) break;
     if (ss == "cip") // ClearBlockIP
     {
       BlockLists.bSetNullTable(0);
     }
     else if (ss == "cname") // ClearBlockNames
     {
       BlockLists.bSetNullTable(1);
     }
     else if (ss == "wip") // WriteBlockIP
     {
       BlockLists.bWriteTable(0);
     }
     else if (ss == "wname") // WriteBlockNames
     {
       BlockLists.bWriteTable(1);
     }
     else if (ss == "save") // SaveToFile
     {
       BlockLists.bSaveToFile(0); // BlockIP SaveToFile
     }
     else if (ss == "aub") // AutoUnBlock
     {
       BlockLists.bAutoUnBan(0); // by ip
       BlockLists.bAutoUnBan(1); // by name
     }
     else
     {
     // Arguments are split on single spaces, so a reason containing spaces makes the count wrong
     // and the command is rejected.
     string sf = ss.Replace("\r\n", " ");
     string[] st = sf.Split(' ');
     if (st[0] == "bip") // ban command for ip
     {
       // Expects exactly: bip <address> <banned-by> <hours> <reason>.
       if (st.Length == 5)
       {
       // Type 0 selects the address list, type 1 the name list, throughout BlockLists.
       BlockLists.bAddBan(0, st[1], st[2], st[3], st[4]);
       }
       else Console.WriteLine("command bip error");
     }
     // These are separate ifs rather than else-if, so every check runs, but at most one can match
     // st[0].
     if (st[0] == "bname") // ban command for names
     {
       if (st.Length == 5)
       {
       BlockLists.bAddBan(1, st[1], st[2], st[3], st[4]);
       }
       else Console.WriteLine("command bname error");
     }
     if (st[0] == "ubip") // unban command for ip
     {
       if (st.Length == 2)
       {
       // Prints "Yes!" only when the entry was found and its row reset.
       if (BlockLists.bUnBan(0, st[1])) Console.WriteLine("Yes!");
       else Console.WriteLine("No!");
       }
       else Console.WriteLine("command ubip error");
     }
     if (st[0] == "uname") // unban command for names
     {
       if (st.Length == 2)
       {
       if (BlockLists.bUnBan(1, st[1])) Console.WriteLine("Yes!");
       else Console.WriteLine("No!");
       }
       else Console.WriteLine("command uname error");
     }
     }
   }
 }
}
}
