/*
 * Keeps two fixed ban tables in memory, one for addresses and one for names, each with 50 rows of
 * five string columns: value, banned by, start time, end time and reason. Every method takes a
 * selector, 0 for addresses and 1 for names, and a row counts as free when its first column holds
 * "(none)". bSetNullTable must mark every cell free before other calls. bAddBan takes the first
 * free row from bIsRangeMas, refuses values that bBaned already finds, and stores the times as
 * text. bAutoUnBan parses that text back and clears expired rows through bUnBan, and bSaveToFile
 * writes the occupied address rows to a text file.
 */
using System;
using System.IO;

namespace addclass
{
class BlockLists
{
        // ip-size : 50 ; line-size : 5
 private const int cbl = 50; // Kol-vo ban list
	/// <summary>
	/// Rows start as null; Main runs bSetNullTable on both tables before the first command, so they
	/// start free.
	/// </summary>
	public static string[,] blockIPs = new string[cbl,ccbl];
	/*
	blockIP[i,0] - ip - address
	blockIP[i,1] - banned by
	blockIP[i,2] - time - timeban
	blockIP[i,3] - time - timeban + timeunban
	blockIP[i,4] - reason
	*/
	public static string[,] blockNames = new string[cbl,ccbl];
  /// <summary>
  /// Column count per row; C# lets this constant be declared after the arrays that use it.
  /// </summary>
  private const int ccbl = 5; // Kol-vo str in ban list
	/*
	blockName[i,0] - user - nick
	blockName[i,1] - banned by
	blockName[i,2] - time - timeban
	blockName[i,3] - time - timeban + timeunban
	blockName[i,4] - reason
	*/
  public static void bSaveToFile(int tp) // Save table to file
  /* tp: 0 - ip, 1 - names*/
  {
	// Only the address table is saved; any other selector returns before the file is touched.
	if (tp != 0) return;
	string path = Directory.GetCurrentDirectory() + "\\";
	// The old file is deleted first because FileMode.OpenOrCreate would otherwise write over it in
	// place, leaving old bytes after shorter new content.
	File.Delete(path + "IPS.TXT");
    FileStream file1 = new FileStream("IPS.TXT", FileMode.OpenOrCreate);
    StreamWriter writ = new StreamWriter(file1);
	string bufS="";
	switch(tp)
	{
	case 0: // IPS
	{
  for(int i=0;i < cbl;i++)
  {
  	bufS = "";
  	for(int j=0;j<ccbl;j++)
	{
		// A free row breaks out at once, leaving bufS empty, and the check below then skips it.
		if(blockIPs[i,0] == "(none)") break;
		// The last column ends the line, and the other columns are followed by a space.
		if(j == ccbl-1) bufS += blockIPs[i,j] + "\n";
	  else bufS += blockIPs[i,j] + " ";
	}
	if(blockIPs[i,0] == "(none)")
	{}
	else writ.WriteLine(bufS);
  }
	}
	break;
	}

    // Closing the writer also closes the underlying FileStream.
    writ.Flush();
    writ.Close();
	Console.WriteLine("[bSaveToFile] The IP blocked list is saved.");
  }

  public static void bAutoUnBan(int tp) // AutoUnBan
  /* tp: 0 - ip, 1 - names*/
  {
	int ur = 0;
	switch(tp)
	{
	case 0: // if by ip
    for(int i=0;i < cbl;i++)
    {
      // Equal start and end strings mean a ban of 0 hours, so such rows are never unblocked here.
      // Free rows match too, since both cells hold "(none)".
      if(blockIPs[i,2] != blockIPs[i,3])
      {
        DateTime now = DateTime.Now;
        // The end time was written with DateTime.ToString in the current culture, so parsing
        // relies on that same culture.
        DateTime dat = DateTime.Parse(blockIPs[i,3]);
          int result = DateTime.Compare(now, dat);
          // A result of 0 or more means the end time has been reached. For example, a 3-hour ban
          // made at 10:00 is cleared by any call at 13:00 or later, and a negative hours value
          // gives an end time before the start, so the next call clears it.
          if (result > -1)
          {
          string val = blockIPs[i, 0];
          // Only successful unbans are counted, but the message is printed either way.
          if(bUnBan(0,val)) ur++;
					Console.WriteLine("[bAutoUnBan] Auto unblock for \""+val+"\".");
          }
      }
    }
			Console.WriteLine("[bAutoUnBan] Automatically unblocked " + ur.ToString() + " addresses.");
    break;

	case 1: // if by names
    for(int i=0;i < cbl;i++)
    {
      if(blockNames[i,2] != blockNames[i,3])
      {
        DateTime now = DateTime.Now;
        DateTime dat = DateTime.Parse(blockNames[i,3]);
          int result = DateTime.Compare(now, dat);
          if (result > -1)
          {
					string val = blockNames[i, 0];
					if(bUnBan(1,val)) ur++;
					Console.WriteLine("[bAutoUnBan] Auto unblock for \""+val+"\".");
          }
      }
    }
			Console.WriteLine("[bAutoUnBan] Automatically unblocked " + ur.ToString() + " names.");
	break;
	}
  }
  public static void bSetNullTable(int tp) // Очищаем таблицу для выбранного массива
  /*
  tp: 0 - ip, 1 - name
  */
  {
	switch(tp)
	{
	  case 0:
	  // Overwrites all 250 cells; a selector other than 0 or 1 changes nothing.
	  for(int i=0;i < cbl;i++)
	  {
		  for(int j=0;j < ccbl;j++)
		  {
			  blockIPs[i,j] = "(none)";
		  }
	  }
	  Console.WriteLine("[bSetNullTable] All elements in BlockIPs set Null.");
		break;

	  case 1:
	  for(int i=0;i < cbl;i++)
	  {
		  for(int j=0;j < ccbl;j++)
		  {
			  blockNames[i,j] = "(none)";
		  }
	  }
     Console.WriteLine("[bSetNullTable] All elements in BlockNames set Null.");
		break;
	}
  }
  public static void bWriteTable(int tp) // Вывод выбранного Блоклиста на консоль
  /*
  tp: 0 - ip, 1 - name
  */
  {
    switch(tp)
    {
    case 0:
      Console.WriteLine("Забаненные IP-адресса:\n[ip-adress] [banby] [baned] [unbaned] [reason]");
      for(int i=0;i < cbl;i++)
      {
        for(int j=0;j<ccbl;j++)
        {
          // Free rows are skipped whole, so they print neither fields nor a newline.
          if(blockIPs[i,0] != "(none)")
            Console.Write("["+blockIPs[i,j]+"] ");
          else break;
        }
        if(blockIPs[i,0] != "(none)") Console.WriteLine();
      }
    break;

    case 1:
      Console.WriteLine("Забаненные пользователи:\n[name] [banby] [baned] [unbaned] [reason]");
      for(int i=0;i < cbl;i++)
      {
        for(int j=0;j<ccbl;j++)
        {
          if(blockNames[i,0] != "(none)")
            Console.Write("["+blockNames[i,j]+"] ");
          else break;
        }
        if(blockNames[i,0] != "(none)") Console.WriteLine();
      }
    break;
    }
  }
  public static int bIsRangeMas(int tp)
  // Определение свободности строки для бана
  // Стандартно если строка свободна она имеет вид: [(none)]*5
  {
    int cifra = -1;
    switch(tp)
    {
    case 0:
      // Only column 0 is checked, so the result is the lowest free row, or -1 when all 50 rows are
      // taken.
      for(int i=0;i < cbl;i++)
        if(blockIPs[i,0] == "(none)")
        {
          cifra = i;
          break;
        }
    break;
    case 1:
      for(int i=0;i < cbl;i++)
        if(blockNames[i,0] == "(none)")
        {
          cifra = i;
          break;
        }
    break;
    }
    return cifra;
  }
  public static bool bAddBan(int tp, string ip, string bb, string ch, string rea)
  // tp: 0 - ip, 1 - name
  // baned-by - bb
  // hours - ch
  // reason - rea
  {
    switch(tp)
    {
        case 0:
          // Checking capacity before duplicates means a full table reports "full" even for a value
          // that is already banned.
          if(bIsRangeMas(0) == -1){ Console.WriteLine("[bAddBan] In BlockList IP not null rows. Not Baned"); return false;}
          else
          {
            try
            {
              // Rejects a value that any row already holds, so each value takes at most one row.
              if(bBaned(0,ip) == -1)
              {
                // Asked again for the index; it equals the row found by the check above, since
                // nothing changed in between.
                int i=bIsRangeMas(0);
                string by="";
                string by1="";
                string by2="";
                string by3="";
                string by4="";
                by = ip;
                by1 = bb;
                DateTime dt = DateTime.Now;
                // Start time, stored as text in the current culture's format.
                by2 = dt.ToString();
                // A non-numeric, too large or out-of-range hours argument throws before any column is
                // written, so the row stays free. For example, "3" at 10:00 gives an end time of
                // 13:00.
                dt = dt.AddHours(System.Convert.ToInt32(ch));
                by3 = dt.ToString();
                by4 = rea;
                blockIPs[i,0] = by;
                blockIPs[i,1] = by1;
                blockIPs[i,2] = by2;
                blockIPs[i,3] = by3;
                blockIPs[i,4] = by4;
                Console.WriteLine("[bAddBan] IP \""+by+"\" baned.");
                return true;
              }
              else { Console.WriteLine("[bAddBan] The address is already blocked."); return false;}
            }
            catch(System.FormatException)
            {
            Console.WriteLine("[bAddBan] FormatException. Not baned.");
            return false;
            }
            catch(System.OverflowException) { Console.WriteLine("[bAddBan] OverflowException. Not baned."); return false; }
            catch(System.ArgumentOutOfRangeException) { Console.WriteLine("[bAddBan] ArgumentOutOfRangeException. Not baned."); return false; }
          }
        case 1:
          if(bIsRangeMas(1) == -1){ Console.WriteLine("[bAddBan] In BlockList Name not null rows. Not Baned"); return false;}
          else
          {
            try
            {
              if(bBaned(1,ip) == -1)
              {
                int i=bIsRangeMas(1);
                string by="";
                string by1="";
                string by2="";
                string by3="";
                string by4="";
                by = ip;
                by1 = bb;
                DateTime dt = DateTime.Now;
                by2 = dt.ToString();
                dt = dt.AddHours(System.Convert.ToInt32(ch));
                by3 = dt.ToString();
                by4 = rea;
                blockNames[i,0] = by;
                blockNames[i,1] = by1;
                blockNames[i,2] = by2;
                blockNames[i,3] = by3;
                blockNames[i,4] = by4;
                Console.WriteLine("[bAddBan] User \""+by+"\" baned.");
                return true;
              }
              else { Console.WriteLine("[bAddBan] The name is already blocked."); return false;}
            }
            catch(System.FormatException)
            {
            Console.WriteLine("[bAddBan] FormatException. Not baned.");
            return false;
            }
            catch(System.OverflowException) { Console.WriteLine("[bAddBan] OverflowException. Not baned."); return false; }
            catch(System.ArgumentOutOfRangeException) { Console.WriteLine("[bAddBan] ArgumentOutOfRangeException. Not baned."); return false; }
          }
      // Any selector other than 0 or 1 bans nothing.
      default:
        return false;
    }
  }
  public static int bBaned(int tp , string value) // return -1 if not Baned, otherwise the row index
  {
	  int retn = -1;
  switch(tp)
  {
    case 0:
      for(int i=0;i < cbl;i++)
    	{
     		// Exact, case-sensitive match on column 0; the lowest matching row wins.
     		if(blockIPs[i,0] == value)
      	{
        	retn = i;
        	break;
      	}
    	}
    return retn;

    case 1:
      for(int i=0;i < cbl;i++)
    	{
     		if(blockNames[i,0] == value)
      	{
        	retn = i;
        	break;
      	}
    	}
    return retn;

    default:
    return retn;
  }
  }
  public static bool bUnBan(int tp, string value)
  {
    // Looks up the row before the switch, so an unknown selector gets -1 and falls to default.
    int ru = bBaned(tp,value);
    switch(tp)
    {
      case 0:
      if(ru != -1)
      {
      // Marks all five columns free, which makes the row available to bIsRangeMas again.
      for(int i = 0; i < ccbl; i++)
          blockIPs[ru,i] = "(none)";
          // Returns true only if no other row still holds the value after the clear.
          if(bBaned(0,value) == -1) return true;
          else return false;
        }
        else { Console.WriteLine("[bUnBan] The address is not blocked."); return false;}

      case 1:
      if(ru != -1)
      {
		  for(int i = 0; i < ccbl; i++)
          blockNames[ru,i] = "(none)";
          if(bBaned(1,value) == -1) return true;
          else return false;
      }
      else {Console.WriteLine("[bUnBan] The name is not blocked."); return false;}
      default:
        return false;
    }
  }
}
}
