using System.Xml.Linq;
using System.IO;
using System;
using System.Collections.Generic;

/// <summary>
/// Заменяем все включения файлов ссылками
/// </summary>
public static class XmlUtility {

    /// <summary>
    /// Загружает XML документ заменяя INCLUDE ссылки на код FILE
    /// </summary>
    public static XDocument LoadXDocument(string _File) {
        // Loads the file and expands its INCLUDE elements in place. The file handle stays open
        // while nested includes load, so a file that includes itself recurses without end.
        using (FileStream __FILE = new FileStream(_File, FileMode.Open, FileAccess.Read)) {
            XDocument __XDocument = XDocument.Load(__FILE);
            Process(Path.GetDirectoryName(_File), __XDocument.Root);
            return __XDocument;
        }
    }

    /// <summary>
    /// Обрабатывает documemt включая ссылки
    /// </summary>
    private static void Process(string _Folder, XElement _Node) {
        if (_Node.Name == "INCLUDE") {
            // FILE is taken relative to the folder of the including file, and nested includes
            // resolve against their own folder. An INCLUDE without FILE throws.
            XDocument __Document = LoadXDocument(Path.Combine(_Folder, _Node.Attribute("FILE").Value));
            if (__Document != null) {
                var __NodeAttribute = _Node.Attribute("NODE");
                if (__NodeAttribute != null)
                    _Node.AddAfterSelf(__Document.SelectElements(__NodeAttribute.Value).Elements());
                else
                    _Node.AddAfterSelf(__Document.Root);
                _Node.Remove();
            }
        } else
            foreach (var __Child in new List<XElement>(_Node.Elements()))
                Process(_Folder, __Child);
    }
}
