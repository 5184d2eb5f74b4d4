/*
 * Loads XML files with INCLUDE elements replaced by the content of other files. It also adds
 * XContainer and XElement extensions that walk slash-separated paths and read typed attributes.
 * LoadXDocument and Process recurse into each other, so each included file is expanded relative to
 * its own folder before being spliced in. Typed getters parse with the invariant culture through
 * generic math, and Parse and RequireAttr turn failures into exceptions that name the attribute
 * and element.
 */
using System.Xml.Linq;
using System.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

/// <summary>
/// Заменяем все включения файлов ссылками
/// </summary>
public static class XmlUtility {

    /// <summary>
    /// Загружает XML документ заменяя INCLUDE ссылки на код FILE
    /// </summary>
    public static XDocument LoadXDocument(string _File) {
        using (FileStream __FILE = new FileStream(_File, FileMode.Open, FileAccess.Read)) {
            XDocument __XDocument = XDocument.Load(__FILE);
            // Includes are resolved against this file's folder, so a nested include is relative to
            // the file that contains it.
            Process(Path.GetDirectoryName(_File), __XDocument.Root);
            return __XDocument;
        }
    }

    /// <summary>
    /// Обрабатывает documemt включая ссылки
    /// </summary>
    private static void Process(string _Folder, XElement _Node) {
        // Children are walked over a copied list because expanding an INCLUDE inserts and removes
        // siblings, which would disturb a live enumeration. Content inserted this way is already
        // expanded and is not revisited.
        if (_Node.Name == "INCLUDE") {
            // This recursive load fully expands the included file before its content is copied in.
            XDocument __Document = LoadXDocument(Path.Combine(_Folder, _Node.Attribute("FILE").Value));
            if (__Document != null) {
                // With NODE, the children of every element on that path are inserted; for example,
                // NODE="R/ITEMS" inserts each ITEMS element's children. Without NODE the included
                // root itself is inserted.
                var __NodeAttribute = _Node.Attribute("NODE");
                if (__NodeAttribute != null)
                    _Node.AddAfterSelf(__Document.SelectElements(__NodeAttribute.Value).Elements());
                else
                    _Node.AddAfterSelf(__Document.Root);
                // Removed after inserting, since AddAfterSelf needs the INCLUDE node still in the
                // tree.
                _Node.Remove();
            }
        } else
            foreach (var __Child in new List<XElement>(_Node.Elements()))
                Process(_Folder, __Child);
    }

    // Path walk: '/'-separated child names from the receiver's children; a leading '/' changes nothing,
    // so on an XDocument "/R/R" and "R/R" both start at the root R.
    public static IEnumerable<XElement> SelectElements(this XContainer _Node, string _Path) {
        if (_Node == null || _Path == null)
            return new XElement[0];
        IEnumerable<XContainer> __Current = new XContainer[] { _Node };
        // Empty segments are dropped and names trimmed, so "R//R" and " R / R " match like "R/R".
        // An empty path returns the receiver itself when it is an element, and nothing for an
        // XDocument.
        foreach (string __Name in _Path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
            string __Segment = __Name.Trim();
            // Each step collects matching children of all current containers, so repeated names
            // fan out. For example, two R children each holding one R give two results.
            __Current = __Current.SelectMany(__Container => __Container.Elements(__Segment)).Cast<XContainer>().ToList();
        }
        return __Current.OfType<XElement>().ToList();
    }

    // First element on the path, or null.
    public static XElement SelectSingleElement(this XContainer _Node, string _Path) {
        return _Node.SelectElements(_Path).FirstOrDefault();
    }

    // One-argument getters throw on a missing or unreadable attribute; with a default the
    // default stands in for a missing element, a missing attribute or an unreadable value.
    public static string GetStrAttr(this XElement _Node, string _Name) {
        return RequireAttr(_Node, _Name).Value;
    }

    public static string GetStrAttr(this XElement _Node, string _Name, string _Default) {
        XAttribute __Attr = _Node == null ? null : _Node.Attribute(_Name);
        return __Attr == null ? _Default : __Attr.Value;
    }

    public static int GetIntAttr(this XElement _Node, string _Name) {
        return ParseNumber<int>(_Node, _Name, NumberStyles.Integer);
    }

    public static int GetIntAttr(this XElement _Node, string _Name, int _Default) {
        return ParseNumber(_Node, _Name, NumberStyles.Integer, _Default);
    }

    public static long GetLongAttr(this XElement _Node, string _Name) {
        return ParseNumber<long>(_Node, _Name, NumberStyles.Integer);
    }

    public static long GetLongAttr(this XElement _Node, string _Name, long _Default) {
        return ParseNumber(_Node, _Name, NumberStyles.Integer, _Default);
    }

    public static ulong GetULongAttr(this XElement _Node, string _Name) {
        return ParseNumber<ulong>(_Node, _Name, NumberStyles.Integer);
    }

    public static ulong GetULongAttr(this XElement _Node, string _Name, ulong _Default) {
        return ParseNumber(_Node, _Name, NumberStyles.Integer, _Default);
    }

    public static double GetDoubleAttr(this XElement _Node, string _Name) {
        return ParseNumber<double>(_Node, _Name, NumberStyles.Float);
    }

    public static double GetDoubleAttr(this XElement _Node, string _Name, double _Default) {
        return ParseNumber(_Node, _Name, NumberStyles.Float, _Default);
    }

    public static float GetFloatAttr(this XElement _Node, string _Name) {
        return ParseNumber<float>(_Node, _Name, NumberStyles.Float);
    }

    public static float GetFloatAttr(this XElement _Node, string _Name, float _Default) {
        return ParseNumber(_Node, _Name, NumberStyles.Float, _Default);
    }

    // Server flags come as 1/0 (any other integer counts as true) or true/false.
    public static bool GetBoolAttr(this XElement _Node, string _Name) {
        // Unreadable values throw FormatException here, and Parse rewraps it with the attribute
        // and element named.
        return Parse(_Node, _Name, __Value => {
            bool __Result;
            if (!TryParseBool(__Value, out __Result))
                throw new FormatException("'" + __Value + "' is not a boolean");
            return __Result;
        });
    }

    public static bool GetBoolAttr(this XElement _Node, string _Name, bool _Default) {
        bool __Result;
        return TryParseBool(_Node.GetStrAttr(_Name, null), out __Result) ? __Result : _Default;
    }

    private static bool TryParseBool(string _Value, out bool _Result) {
        long __Number;
        // Integers are tried first, so "2" and "-1" read as true and "0" as false. Otherwise
        // bool.TryParse accepts true or false in any case; anything else, or null, fails.
        if (_Value != null && long.TryParse(_Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out __Number)) {
            _Result = __Number != 0;
            return true;
        }
        return bool.TryParse(_Value == null ? null : _Value.Trim(), out _Result);
    }

    /// <summary>
    /// A null element throws ArgumentNullException and a missing attribute throws FormatException.
    /// Both come before the try block in Parse, so they reach callers unwrapped.
    /// </summary>
    private static XAttribute RequireAttr(XElement _Node, string _Name) {
        if (_Node == null)
            throw new ArgumentNullException("_Node", "No element to read attribute " + _Name + " from");
        XAttribute __Attr = _Node.Attribute(_Name);
        if (__Attr == null)
            throw new FormatException("Attribute " + _Name + " is missing in <" + _Node.Name + ">");
        return __Attr;
    }

    private static T ParseNumber<T>(XElement _Node, string _Name, NumberStyles _Style) where T : INumber<T> {
        // Uses the static abstract INumber parse with the invariant culture, so "1.5" reads the
        // same on any device locale. An out-of-range value such as "-1" for ulong throws and is
        // rewrapped as FormatException.
        return Parse(_Node, _Name, __Value => T.Parse(__Value, _Style, CultureInfo.InvariantCulture));
    }

    private static T ParseNumber<T>(XElement _Node, string _Name, NumberStyles _Style, T _Default) where T : INumber<T> {
        T __Result;
        return T.TryParse(_Node.GetStrAttr(_Name, null), _Style, CultureInfo.InvariantCulture, out __Result) ? __Result : _Default;
    }

    private static T Parse<T>(XElement _Node, string _Name, Func<string, T> _Parse) {
        XAttribute __Attr = RequireAttr(_Node, _Name);
        try {
            return _Parse(__Attr.Value);
        } catch (Exception __Exception) {
            // The original exception is kept as the inner exception.
            throw new FormatException("Attribute " + _Name + "=\"" + __Attr.Value + "\" in <" + _Node.Name + "> is not valid", __Exception);
        }
    }
}
