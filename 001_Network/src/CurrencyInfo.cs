/*
 * Holds the user's currency and its exchange rates and formats USD prices in that currency. The
 * JSON constructor reads the currency and rates and checks the code against CurrencyFormats, which
 * loads per-currency formats from the ISO-4217 resource on first use and caches them for all
 * instances. UsdPriceToString multiplies a USD price by UsdExchangeReverse and formats it with the
 * matched Iso4217Node, or with a plain pattern when no node was found.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;

public class CurrencyInfo
{
    public readonly string  UserCurrency;
    public readonly double  UsdExchange;
    public readonly double  UsdExchangeReverse;

    public Iso4217Node IsoNode;

    private static Dictionary<string, Iso4217Node> m_CurrencyCodes;

    /// <summary>
    /// Per-currency formatting: separators for the number, the number pattern shared by all
    /// currencies, and a currency pattern the number string is inserted into.
    /// </summary>
    public class Iso4217Node
    {
        public NumberFormatInfo NumericFormat { get; set; }
        public string NumberFormat { get; set; }
        public string CurrencyFormat { get; set; }
    }

    public CurrencyInfo(string _UserCurrency, double _UsdExchange, double _UsdExchangeReverse, Iso4217Node isoNode)
    {
        UserCurrency = _UserCurrency;
        UsdExchange = _UsdExchange;
        UsdExchangeReverse = _UsdExchangeReverse;
        IsoNode = isoNode;
    }

    public CurrencyInfo(string _CurrencyJSON)
    {
        var json = MiniJSON.Deserialize(_CurrencyJSON) as Dictionary<string, object>;
        // Any failure here, including a code missing from CurrencyFormats or a missing key, falls
        // back to USD with both rates 1.
        try
        {
            UserCurrency = (string) json["user_currency"];

            if(!CurrencyFormats.ContainsKey(UserCurrency))
            {
                throw new Exception("Unsupported currency code: " + UserCurrency);
            }

            UsdExchange = (double)json["usd_exchange"];
            UsdExchangeReverse = (double)json["usd_exchange_inverse"];
        }
        catch(Exception e)
        {
            Print.LogException(e);
            UserCurrency = "USD";
            UsdExchange = 1;
            UsdExchangeReverse = 1;
        }

        // IsoNode stays null when even USD has no format entry; UsdPriceToString handles that
        // case.
        if(CurrencyFormats.ContainsKey(UserCurrency))
        {
            IsoNode = CurrencyFormats[UserCurrency];
        }
    }

    public static Dictionary<string, Iso4217Node> CurrencyFormats
    {
        get
        {
            if (m_CurrencyCodes == null)
            {
                // A failed load is cached as an empty dictionary, so the resource is not read
                // again and every currency then counts as unsupported.
                m_CurrencyCodes = LoadCurrencyFormats() ?? new Dictionary<string, Iso4217Node>();
            }

            return m_CurrencyCodes;
        }
    }

    private static Dictionary<string, Iso4217Node> LoadCurrencyFormats()
    {
        var iso4217 = Resources.Load("ISO-4217") as TextAsset;
        if(iso4217 == null)
        {
            Print.LogError("Couldn't read currency code configuration!");
            return null;
        }

        var json = MiniJSON.Deserialize(iso4217.text) as Dictionary<string, object>;
        if(json == null)
        {
            Print.LogError("Couldn't decode json: " + iso4217.text);
            return null;
        }

        var iso4217CurrencyCodes = new Dictionary<string, Iso4217Node>(json.Count);
        var numberFormat = (string) json["NumberFormat"];

        var currencies = json["Currencies"] as List<object>;

        // An entry with a missing or mistyped field is logged and skipped; a repeated
        // AlphabeticCode overwrites the earlier node.
        foreach (Dictionary<string, object> code in currencies)
        {
            try
            {
                var alphabeticCode = (string) code["AlphabeticCode"];
                var node = new Iso4217Node();

                // Cloned from the invariant format so only the two separators differ per currency.
                var numericFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                numericFormat.NumberDecimalSeparator = (string) code["DecimalSeparator"];
                numericFormat.NumberGroupSeparator = (string) code["GroupSeparator"];
                node.NumericFormat = numericFormat;

                node.CurrencyFormat = (string) code["CurrencyFormat"];
                node.NumberFormat = numberFormat;

                iso4217CurrencyCodes[alphabeticCode] = node;
            }
            catch (Exception e)
            {
                Print.LogException(e);
            }
        }

        return iso4217CurrencyCodes;
    }

    public string UsdPriceToString( double _UsdPrice )
    {
        // Example: a 2.50 USD price with UsdExchangeReverse 4 gives 10, which is then formatted.
        var price = _UsdPrice * UsdExchangeReverse;
        if (IsoNode == null)
        {
            // Current-culture separators, at most two decimals.
            return price.ToString("#,##0.##");
        }

        var priceString = price.ToString(IsoNode.NumberFormat, IsoNode.NumericFormat);
        return Utility.StringFormat(IsoNode.CurrencyFormat, priceString);
    }
}
