/*
 * Builds a store product from a Google Play SKU, trimming a trailing parenthesised group from its
 * title.
 */
using System;
using System.Text.RegularExpressions;

public class InAppProduct
{
  public string productId;
  public string title;
  public string description;
  public string price;
  public string currencyCode;

  public InAppProduct(GoogleSkuInfo gki)
  { 
      productId = gki.productId;

      // The outer match takes a final '(...)' group, and the loop keeps the last piece of it that
      // starts at '('. So '100 Gems (My Game)' yields '(My Game)', and every occurrence of that
      // text is removed, leaving '100 Gems ' with its space.
      Match match = Regex.Match(Regex.Match(gki.title, @"\([^\)]*\)$").Value, @"\([^(]*");
      string titleCurrency = String.Empty;
      for (; match.Success; match = match.NextMatch())
      {
          titleCurrency = match.Value;
      }

      title = Regex.Replace(gki.title,Regex.Escape(titleCurrency), String.Empty);
      description = gki.description;
      price = gki.price;
      currencyCode = gki.priceCurrencyCode;
  }
}
