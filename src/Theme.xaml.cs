namespace TELTATRO.Mobile.Controls;

/// <summary>
/// The resources that the controls look up. An app merges it into its own:
/// Resources.MergedDictionaries.Add(new Theme()).
/// </summary>
public partial class Theme : ResourceDictionary
{
    public Theme()
    {
        InitializeComponent();
    }
}
