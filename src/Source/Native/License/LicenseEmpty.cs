namespace LANVELIN.Licensing
{
  /// <summary>
  /// Provides methods to query a <see cref="License"/>.
  /// </summary>
  public class LicenseEmpty : License
  {
    #region Overridden Members

    /// <summary>
    /// Determines whether the product is active.
    /// </summary>
    /// <value><c>true</c> if the control is active; otherwise <c>false</c>.</value>
    public override bool IsActive
    {
      // Reports active even though no DLL is loaded, so callers gated on IsActive go on to query
      // this instance.
      get { return true; }
    }

    /// <summary>
    /// Returns the <see cref="ProductRecord">ProductRecord</see> with the specified id.
    /// </summary>
    /// <param name="productId">The product id to retrieve.</param>
    /// <value>The <see cref="ProductRecord">ProductRecord</see> for the specified id.</value>
    public override ProductRecord this[string productId]
    {
      // The same default record is returned for every id.
      get { return new ProductRecord(); }
    }

    /// <summary>
    /// Returns the company information to display.
    /// </summary>
    /// <value>The company information to display.</value>
    public override string CompanyInformationDisplay
    {
      get 
      {
        return "";
      }
    }

    /// <summary>
    /// Returns all the serial numbers.
    /// </summary>
    /// <value>The serials.</value>
    public override string[] Serials
    {
      get 
      {
        // A single empty serial, not an empty array. In License.IsSerialValid it becomes the
        // pattern \w?, which matches any string, so that check passes whenever the oengine export
        // is found.
        return new string[]{""};
      }
    }

    public override string FilePath
    {
      get 
      {
        // No license file is loaded, so the path is empty.
        return "";
      }
    }

    #endregion
  }

}
