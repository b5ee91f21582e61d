/*
 * Keeps the symbol pool as one list: a default symbol at position 0, then the MDS symbols built
 * from GlobalMDSSymbolList for the current Style parameter, then user symbols imported from files
 * in the symbol directory. Each new symbol takes the smallest free index counting up from
 * SymbolValueRangeMin, so the default gets the minimum and the MDS symbols come directly after it.
 * SymbolManagement hands the sorted user symbols to the ISymbolManagement service, then removes
 * the deleted files and loads the imported ones. Callers track reference counts per index through
 * AddReference and RemoveReference, and Compile passes only the referenced symbols on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.IO;
using MELMENEX.pp.PDBEnums;
using MELMENEX.pp.ProductData;
using MELMENEX.pp.Utilities;
using MELMENEX.rcp.RCPTypes;

namespace MELMENEX.rcp.RCPData
{
  [Serializable]
  public class RCPUserBitmaps
  {
    #region Declarations

    #region Fields

    /// <summary>
    /// Service passed in by the constructor; SymbolManagement and Compile hand their work to it.
    /// </summary>
    ISymbolManagement symbolManagement;
    UserSymbol defaultSymbol;
    /// <summary>
    /// Backing list for Symbols, created on first use; position 0 holds the default symbol, since
    /// DeleteSymbols and ExistsInList start at position 1.
    /// </summary>
    ArrayList symbols;

    #endregion Fields

    #endregion Declarations

    #region Constructor

    public RCPUserBitmaps(ISymbolManagement symbolManagement)
    {
      this.symbolManagement = symbolManagement;
      // The default symbol must be added before AddMDSs, so that NewIndex gives the MDS symbols
      // the indices right after SymbolValueRangeMin and ChangeStyle finds them at list positions 1
      // onward.
      Symbols.Add(DefaultSymbol);
      AddMDSs();
    }

    #endregion Constructor

    #region Public Methods

    // sortieren
    public UserSymbol[] UserSymbols
    {
      // Builds a new array on each read, keeping user-type entries (the default symbol among them)
      // and leaving out the MDS symbols, then sorts it with the UserSymbol comparison.
      get
      {
        #region Collect all user symbols without external MDSs

        List<UserSymbol> userSymbols = new List<UserSymbol>();
        for (int i = 0; i < Symbols.Count; i++)
        {
          if (((UserSymbol)Symbols[i]).UserSymbolType == UserSymbolType.user)
          {
            userSymbols.Add((UserSymbol)Symbols[i]);
          }
        }

        #endregion Collect all user symbols without external MDSs

        #region Sort the collected user symbols

        UserSymbol[] dest = userSymbols.ToArray();
        Array.Sort<UserSymbol>(dest);

        #endregion Sort the collected user symbols

        return dest;
      }
    }

    public UserSymbol this[Int32 symbolIndex]
    {
      get
      {
        // Indices outside the configured range throw, but an index inside the range that no symbol
        // holds, such as one freed by a deletion, falls back to the default symbol.
        if (symbolIndex < RCPInit.SymbolValueRangeMin || symbolIndex > RCPInit.SymbolValueRangeMax)
        {
          throw new IndexOutOfRangeException(
            String.Format("Für den Symbol-Index {0} ist kein Symbol definiert.", symbolIndex));
        }

        foreach (UserSymbol symbol in Symbols)
        {
          if (symbol.Index == symbolIndex)
          {
            return symbol;
          }
        }

        // Index not found, return default symbol:
        return DefaultSymbol;
      }
    }

    public void MDSStyleChanged()
    {
      ChangeStyle();
    }

    public void AddReference(Int32 symbolIndex)
    {
      ChangeReferenceCount(symbolIndex, ReferenceCountChange.increment);
    }

    /// <summary>
    /// While set, RemoveReference does nothing, so counts can only grow until it is cleared.
    /// </summary>
    public bool BlockRemoveReference
    {
      get;
      set;
    }

    public void RemoveReference(Int32 symbolIndex)
    {
      if (BlockRemoveReference)
      {
        return;
      }

      ChangeReferenceCount(symbolIndex, ReferenceCountChange.decrement);
    }

    public bool SymbolManagement()
    {
      // The capacity passed to the service is the whole index range minus the MDS count; for
      // example, a range of 1 to 100 with 10 MDS symbols leaves 90.
      string[] importedSymbols; // File names only (without directory info)
      string[] deletedSymbols;  // File names only (without directory info)

      //              count of MDSs vvvvvvvvvvvvvvvvvvvvvvvvv
      if (!symbolManagement.SymbolManagement(MaxSymbolCount - (GlobalMDSSymbolList.BigSymbols == null ? 0 : GlobalMDSSymbolList.BigSymbols.Count),
                                             SymbolDir, UserSymbols, out importedSymbols, out deletedSymbols))
      {
        return false;
      }

      // Deletions run before imports, so a file that is deleted and re-imported in one pass is
      // added again, instead of being found as a duplicate and then removed.
      if (deletedSymbols != null && deletedSymbols.Length > 0)
      {
        DeleteSymbols(deletedSymbols);
      }

      if (importedSymbols != null && importedSymbols.Length > 0)
      {
        // Load stops at the first file CanAdd rejects and throws if a file is missing; its result
        // is not passed on here.
        Load(importedSymbols);
      }

      return true;
    }

    public byte[] Compile(int startAddress)
    {
      // Only symbols with a reference count above zero are passed, MDS ones included, in list
      // order.
      return symbolManagement.CompileSymbols(startAddress, UsedUserSymbols);
    }

    public Image GetImage(UInt16 index)
    {
      // The index is a position in the sorted user-only array, which has fewer entries than
      // Symbols whenever MDS symbols are present.
      if (index >= UserSymbols.Length)
      {
        // Positions past the end show the default image instead of throwing.
        return DefaultSymbol.PreviewImage;
      }

      // UserSymbols is rebuilt and sorted again on this access, so it matches the length check
      // only while the list is not changed in between.
      Image image = UserSymbols[index].PreviewImage;

      return image;
    }

    #endregion Public Methods

    #region Public Properties

    #endregion Public Properties

    #region Private Properties

    private Int32 UserSymbolOffset
    {
      get
      {
        // The minimum index plus the number of MDS symbols, for example 1 + 10 = 11.
        return RCPInit.SymbolValueRangeMin + (GlobalMDSSymbolList.BigSymbols == null ? 0 : GlobalMDSSymbolList.BigSymbols.Count);
      }
    }

    private bool CanAddMDSs
    {
      get
      {
        if (GlobalMDSSymbolList.BigSymbols == null || GlobalMDSSymbolList.BigSymbols.Count == 0)
        {
          return false;
        }

        // The Style parameter must be stored as an Int64; a missing value or any other type leaves
        // the pool without MDS symbols.
        Object parameter = SuperGlobalParameterList.Instance[ParameterSubType.Style];
        if (parameter == null || !(parameter is Int64))
        {
          return false;
        }
        return true;
      }
    }

    // wenn es die MDS-Symbole gibt, werden sie an den UserSymbolen angehangen,
    // wenn es eine Style-Parameter gibt.
    private void AddMDSs()
    {
      if (!CanAddMDSs)
      {
        return;
      }

      Int32 style = Convert.ToInt32(SuperGlobalParameterList.Instance[ParameterSubType.Style]);

      // Offset maps the style to the first image position of that style's set; MDS symbol i then
      // uses image offset + i from both the small and the big list.
      Int32 offset = GlobalMDSSymbolList.BigSymbols.Offset(style);

      for (Int32 mdsIndex = 0; mdsIndex < GlobalMDSSymbolList.BigSymbols.Count; mdsIndex++)
      {
        UserSymbol mdsSymbol;

        // wenn der parameterwert < 0 (->offset<0), gibt es die image liste nicht
        mdsSymbol = new UserSymbol(NewIndex,
                                   offset < 0 ? null : GlobalMDSSymbolList.SmallSymbols.GetNormalizedImage(offset + mdsIndex),
                                   offset < 0 ? null : GlobalMDSSymbolList.BigSymbols.GetNormalizedImage(offset + mdsIndex));

        Symbols.Add(mdsSymbol);
      }

      // Stores the index of the first MDS symbol on GlobalMDSSymbolList; with the default symbol
      // at index 1 this is 2.
      GlobalMDSSymbolList.IndexOffset = this.FirstMDSIndex;
    }

    /// <summary>
    /// Updates the existing MDS entries in place, so their list positions stay the same. It relies
    /// on them sitting at positions 1 to Count, right after the default symbol, and gives them
    /// consecutive indices starting at FirstMDSIndex.
    /// </summary>
    private void ChangeStyle()
    {
      if (!CanAddMDSs)
      {
        return;
      }

      Int32 style = Convert.ToInt32(SuperGlobalParameterList.Instance[ParameterSubType.Style]);

      Int32 offset = GlobalMDSSymbolList.BigSymbols.Offset(style);

      UInt16 startIndex = FirstMDSIndex;

      for (UInt16 i = 0; i < GlobalMDSSymbolList.BigSymbols.Count; i++)
      {
        ((UserSymbol)Symbols[i + 1]).ChangeMDS((UInt16)(startIndex + i),
                                               offset < 0 ? null : GlobalMDSSymbolList.SmallSymbols.GetNormalizedImage(offset + i),
                                               offset < 0 ? null : GlobalMDSSymbolList.BigSymbols.GetNormalizedImage(offset + i));
      }
    }

    public UInt16 FirstMDSIndex
    {
      get
      {
        // Scans in list order and returns the index of the first MDS entry, or 0 when the pool has
        // none.
        for (UInt16 i = 0; i < Symbols.Count; i++)
        {
          if (((UserSymbol)Symbols[i]).UserSymbolType == UserSymbolType.mds)
          {
            return ((UserSymbol)Symbols[i]).Index;
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// Size of the inclusive index range, so 1 to 255 gives 255; CanAdd compares the whole list
    /// against it, default and MDS entries included.
    /// </summary>
    private int MaxSymbolCount
    {
      get
      {
        // Der Nicht-user-Bereich wird nicht mitgezählt!
        return RCPInit.SymbolValueRangeMax - RCPInit.SymbolValueRangeMin + 1;
      }
    }

    private UserSymbol DefaultSymbol
    {
      get
      {
        if (defaultSymbol == null)
        {
          // Has no directory and no file name, and holds the lowest index, whose reference count
          // ChangeReferenceCount leaves untouched.
          defaultSymbol = new UserSymbol(null, null, RCPInit.SymbolValueRangeMin, UserSymbolType.user);
        }

        return defaultSymbol;
      }
    }

    private string SymbolDir
    {
      get
      {
        // Directory under the current directory where symbol files are looked up; FullName adds
        // the size prefix to names in it.
        return String.Format(@"{0}/{1}/", Utilities.CurrentDir, RCPInit.PathOfSymbolFiles);
      }
    }

    private ArrayList Symbols
    {
      get
      {
        if (symbols == null)
        {
          symbols = new ArrayList();
        }

        return symbols;
      }
    }

    private UInt16 NewIndex
    {
      get
      {
        #region Get the smallest free symbol index

        // Copies the entries into an array so that sorting leaves the list order alone, because
        // ChangeStyle and DeleteSymbols depend on list positions.
        UserSymbol[] sortedSymbols = new UserSymbol[Symbols.Count];
        UInt16 i = 0;
        for (; i < Symbols.Count; i++)
        {
          sortedSymbols[i] = (UserSymbol)Symbols[i];
        }
        Array.Sort<UserSymbol>(sortedSymbols);

        // Counts up from the minimum alongside the sorted entries, and the first mismatch is a
        // gap; with indices 1, 2, 4 the result is 3.
        UInt16 index = RCPInit.SymbolValueRangeMin;
        foreach (UserSymbol symbol in sortedSymbols)
        {
          if (index != symbol.Index)
          {
            return index;
          }

          index++;
        }

        #endregion  Get the smallest free symbol index

        // All symbol indices are in use.
        return (UInt16)(Symbols.Count + RCPInit.SymbolValueRangeMin);
      }
    }

    private UserSymbol[] UsedUserSymbols
    {
      get
      {
        // Two passes: NumberOfReferencedSymbols sizes the array, then this loop fills it in list
        // order, so the counts must not change between the passes.
        UserSymbol[] referencedSymbols = new UserSymbol[NumberOfReferencedSymbols];

        UInt32 countReferenced = 0;
        for (Int32 i = 0; i < Symbols.Count; i++)
        {
          UserSymbol symbol = (UserSymbol)Symbols[i];
          if (symbol.ReferenceCount > 0)
          {
            referencedSymbols[countReferenced++] = symbol;
          }
        }

        return referencedSymbols;
      }
    }

    private UInt32 NumberOfReferencedSymbols
    {
      get
      {
        UInt32 count = 0;
        for (Int32 i = 0; i < Symbols.Count; i++)
        {
          if (((UserSymbol)Symbols[i]).ReferenceCount > 0)
          {
            count++;
          }
        }

        return count;
      }
    }

    #endregion Private Properties

    #region Private Methods

    private bool Load(string[] importedSymbols)
    {
      String fileName, text;
      foreach (string file in importedSymbols)
      {
        // The file is checked with the s1_ prefix, while AddToList receives the bare name.
        fileName = FullName(file);
        if (File.Exists(fileName))
        {
          // Stops at the first file that cannot be added; files before it stay in the pool.
          if (!AddToList(file))
          {
            return false;
          }
        }
        else
        {
          text = String.Format("RCPUserBitmaps.Load: der Dateiname {0} existiert nicht.", fileName);
          Utilities.WriteLine(text);
          // A missing file is logged and throws, and files added before it stay in the pool.
          throw new FileNotFoundException(text);
        }
      }

      return true;
    }

    private string FullName(string file)
    {
      // die Symbole werden jetzt mit einer kleinen Größe vorangestellt gespeichert, um Bilder verschiedener Größen unterscheiden zu können
      // bisher wurden nur 64x64 pixel Images unterstützt
      // jetzt nur 128x128, daher hier das Kürzel "s1_" (bei 64 x 64: "s2_")
      return String.Format("{0}s1_{1}", SymbolDir, file);
    }

    private void DeleteSymbols(string[] deletedSymbols)
    {
      if (Symbols.Count == 0)
      {
        return;
      }

      // auch spezielle 128x128-Symbole (für bei 128 x 128 pixel Images) können mit den UserSymbolen gelöscht werden
      foreach (string file in deletedSymbols)
      {
        // Starts at 1 so the default symbol is never removed; only the first entry with a matching
        // file name is deleted.
        for (Int32 i = 1; i < Symbols.Count; i++)
        {
          if (((UserSymbol)Symbols[i]).FileName == file)
          {
            Symbols.RemoveAt(i);

            break;
          }
        }
      }
    }

    private void ChangeReferenceCount(Int32 symbolIndex, ReferenceCountChange change)
    {
      // Requests for the default index are ignored, so they neither change a count nor throw.
      if (symbolIndex == RCPInit.SymbolValueRangeMin)
      {
        // Default-Bild
        return;
      }

      for (Int32 i = 0; i < Symbols.Count; i++)
      {
        UserSymbol symbol = (UserSymbol)Symbols[i];
        if (symbol.Index == symbolIndex)
        {
          switch (change)
          {
            case ReferenceCountChange.increment:
              symbol.ReferenceCount++;
              break;
            case ReferenceCountChange.decrement:
              // The decrement stops at zero, so an extra RemoveReference cannot take the count
              // below zero.
              if (symbol.ReferenceCount != 0)
              {
                symbol.ReferenceCount--;
              }
              break;
            default:
              throw new ApplicationException("ChangeReferenceCount: unbekannte Änderungsoption.");
          }

          return;
          // ^^^^^^^^^^
        }
      }

      // Reached only when no symbol holds the index, for example after its file was deleted.
      throw new IndexOutOfRangeException(
        String.Format("ChangeReferenceCount: Der Symbol-Index {0} ist nicht definiert.", symbolIndex));
    }

    private bool AddToList(string file)
    {
      if (!CanAdd(file))
      {
        return false;
      }

      // A duplicate counts as success, so Load goes on with the next file.
      if (ExistsInList(file))
      {
        return true;
      }

      // The new symbol takes the smallest free index, which can reuse one freed by DeleteSymbols.
      Symbols.Add(new UserSymbol(SymbolDir, file, NewIndex, UserSymbolType.user));
      return true;
    }

    private bool CanAdd(string file)
    {
      if (!CheckGuid(file))
      {
        return false;
      }

      // The count includes the default and MDS entries, so user imports can only fill what is left
      // of the range.
      if (Symbols.Count == MaxSymbolCount)
      {
        Utilities.WriteLine("RCPUserBitmaps.CanAdd: der Symbol-Pool ist bereits voll.");
        return false;
      }
      return true;
    }

    private bool CheckGuid(string file)
    {
      try
      {
        // The name must start with a 36-character GUID. Shorter names throw in Substring and bad
        // text throws in the Guid constructor, and both cases are logged and rejected.
        string guidStr = file.Substring(0, 36);
        Guid guid = new Guid(guidStr);
        return true;
      }
      catch (Exception ex)
      {
        Utilities.WriteLine(String.Format("RCPUserBitmaps.CheckGuid: {0}", ex.Message));
        return false;
      }
    }

    private bool ExistsInList(string file)
    {
      // Starts at 1 to skip the default symbol.
      for (Int32 i = 1; i < Symbols.Count; i++)
      {
        UserSymbol symbol = (UserSymbol)Symbols[i];
        // bei den MDS-Symbolen wird der Dateiname nicht gefüllt
        if (symbol.UserSymbolType != UserSymbolType.mds && symbol.FileName.Equals(file))
        {
          Utilities.WriteLine(String.Format("RCPUserBitmaps.ExistsInList: die Datei {0} ist im Symbol-Pool bereits vorhanden.", file));
          return true;
        }
      }

      return false;
    }

    #endregion Private Methods

    #region TypeDeclarations

    enum ReferenceCountChange
    {
      increment, // increment by one
      decrement, // decrement by one
    }

    #endregion TypeDeclarations
  }
}
