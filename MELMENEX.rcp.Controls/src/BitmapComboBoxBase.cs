/*
 * A composite control that shows one image in a picture box, with a narrow button on its right
 * that calls ShowListBox. A selection index picks the image, taken from the editor's edit cell
 * when there is one, otherwise from the editor's image list. Assigning EditObject shows an image
 * and looks up its index in that list. Every size change lays out the two child controls again
 * through FillControl.
 */
namespace MELMENEX.rcp.Controls
{
    #region using
    using System;
     using System.Drawing;
     using System.Collections;
     using System.ComponentModel;
     using System.Windows.Forms;
     using SourceGrid2.Cells;
     using SourceGrid2.DataModels;
     using MELMENEX.rcp.RCPData;
     #endregion
//The class represents the base of the symbol ComboBox control
public class BitmapComboBoxBase : UserControl
{
  #region Private Members
  
  private System.Windows.Forms.Button btDown;
  private System.Windows.Forms.PictureBox pictureBox;

  //private field holding the actual data
  private int selectedItem = -1;

  private System.ComponentModel.Container components = null;
  
  #endregion

  #region Constructor

  public BitmapComboBoxBase()
  {
    // Invoke Windows.Forms designer's generated code
    InitializeComponent();
    
    btDown.BackColor = Color.FromKnownColor(KnownColor.Control);
  }

  protected override void Dispose( bool disposing )
  {
      if( disposing && components != null )
          components.Dispose();
      base.Dispose( disposing );
  }

  #endregion

  #region Component Designer generated code
  private void InitializeComponent()
  {
    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BitmapComboBoxBase));
    this.pictureBox = new System.Windows.Forms.PictureBox();
    this.btDown = new System.Windows.Forms.Button();
    this.SuspendLayout();
    // 
    // pictureBox
    // 
    this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    this.pictureBox.Location = new System.Drawing.Point(0, 0);
    this.pictureBox.Name = "pictureBox";
    this.pictureBox.Size = new System.Drawing.Size(264, 64);
    this.pictureBox.TabIndex = 0;
    this.pictureBox.TabStop = false;
    this.pictureBox.BackColor = Color.White;
    // 
    // btDown
    // 
    this.btDown.Image = ((System.Drawing.Image)(resources.GetObject("btDown.Image")));
    this.btDown.Location = new System.Drawing.Point(264, 0);
    this.btDown.Name = "btDown";
    this.btDown.Size = new System.Drawing.Size(18, 64);
    this.btDown.TabIndex = 1;
    this.btDown.Click += new System.EventHandler(this.btDown_Click);
    // 
    // BitmapComboBoxBase
    // 
    this.Controls.Add(this.btDown);
    this.Controls.Add(this.pictureBox);
    this.Name = "BitmapComboBoxBase";
    this.Size = new System.Drawing.Size(282, 64);
    this.ResumeLayout(false);

  }
  #endregion

  #region Public Properties

  //we want to have the editor object to be accessable
  public IDataModel Editor
  {
    get{return editor;}
    set{editor = value;}
  }

  public int SelectedItem
  {
    get{return selectedItem;}
    set{selectedItem = value;}
  }

  private IDataModel editor;
  /// <summary>
  /// The down button calls this; it does nothing here, so a derived class has to supply the list.
  /// </summary>
  public virtual void ShowListBox() {}
  #endregion

  #region protected

  protected PictureBox PictureBox { get { return pictureBox; } }

  //changes what items is selected
  protected void RefreshControlWithSelecIndex(int index)
  {
    // A negative index is ignored, so both the selection and the shown image stay as they were.
    if(index >= 0)
    {
      selectedItem = index;
      pictureBox.Image = GetImage(SelectedItem);
    }
  }

    /// <summary>
    /// Returns the image with the given index.
    /// </summary>
    private System.Drawing.Image GetImage(int index)
    {
        try
        {
            // Editor must be set first. When it has an edit cell, that cell must be a
            // ParameterBitmapCell and supplies the image; otherwise the editor's image list is
            // indexed.
            ICellVirtual tCell = this.Editor.EditCell;
            if (tCell != null)
            {
                return ((ParameterBitmapCell)tCell).GetImage(index);
            }
            else
            {
                return (System.Drawing.Image)this.ImageList[index];
            }
        }
        catch (System.IndexOutOfRangeException)
        {
            return (System.Drawing.Image)this.ImageList[RCPInit.SymbolValueRangeMin];
        }
        catch (System.ArgumentOutOfRangeException)
        {
            return (System.Drawing.Image)this.ImageList[RCPInit.SymbolValueRangeMin];
        }
    }

  #endregion

  #region Private Properties

  private ArrayList ImageList
  {
    // The cast means Editor must be an EditorParameterBitmapBase, or any ImageList access fails.
    get { return ((EditorParameterBitmapBase)Editor).ImageList; }
  }

  #endregion

  #region Private Methods
  private void ListBox_SelectedChange(object sender,EventArgs e)
  {
    pictureBox.Focus();  
  }
 
  #endregion

  #region Public Methods

  private System.Drawing.Image oldValue = null;
  private System.Drawing.Image OldValue
  {
    get{ return oldValue;}
    set{ oldValue = value;}
  }

  public System.Drawing.Image EditObject
  {
    get
    {
      // The image is read from the list only when the index is inside it; otherwise the last
      // assigned value is returned.
      if(SelectedItem >= 0 && ImageList != null && SelectedItem < ImageList.Count)
        return (System.Drawing.Image)ImageList[SelectedItem];
      
      return OldValue;
    }
    set
    {
      pictureBox.Image = value;
      if (ImageList != null)
      {
        for (int i = 0; i < ImageList.Count; i++)
        {
          // A null entry matches a null value, and the first match wins. When nothing matches,
          // SelectedItem keeps its previous value even though the new image is shown.
          if ((ImageList[i] == null && value == null) 
              || (ImageList[i] != null && ImageList[i].Equals(value)))
          {
              SelectedItem = i;
              break;
          }
        }
      }           

      OldValue = value;
    }
  }

  //rescales the buttons and the picturebox corresponding to the controls size
  public void FillControl()
  {
    // For a 282x64 control this gives an 18x64 button at x=264 and a 264x64 picture box, the same
    // layout InitializeComponent sets.
    this.btDown.Size = new System.Drawing.Size(18, this.Height);
    this.btDown.Location = new System.Drawing.Point(this.Width-this.btDown.Width, 0);
    this.pictureBox.Location = new System.Drawing.Point(0,0);
    this.pictureBox.Size = new System.Drawing.Size(this.Width-this.btDown.Width, this.Height);
  }
  #endregion

  #region events
  private void btDown_Click(object sender, System.EventArgs e)
  {
    ShowListBox();
  }

   protected override void OnSizeChanged(EventArgs e)
   {
   base.OnSizeChanged (e);
   FillControl();
   }

   #endregion
}
}
