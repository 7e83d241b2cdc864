using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RhinoSplash
{
  /// <summary>
  /// Orders paths by file creation time; descending puts the newest first. Each comparison reads
  /// file metadata twice.
  /// </summary>
  class CompareFileByDate : IComparer<string>
  {
    readonly bool bSortDescending;
    public CompareFileByDate(bool Descending)
    {
      bSortDescending = Descending;
    }

    public int Compare(string a, string b)
    {
      var info_a = new FileInfo(a);
      var info_b = new FileInfo(b);
      var date_a = info_a.CreationTime;
      var date_b = info_b.CreationTime;

      if (bSortDescending)
      {
        return DateTime.Compare(date_b,date_a);
      }
      return DateTime.Compare(date_a, date_b);
    }
  }

  /// <summary>
  /// Counts template selections per exact path string. Because Load and Save do nothing, counts
  /// live only in memory for this process.
  /// </summary>
  class TemplateFileUsageCounter
  {
    readonly SerializableDictionaryStringInt m_usage;
    /// <summary>
    /// Sorts by count, highest first, then drops missing files before truncating to ten, so a
    /// deleted template never takes a slot. List.Sort is unstable, so the order of equal counts is
    /// unspecified.
    /// </summary>
    public string[] TopTenTemplates
    {
      get
      {
        var keys = new List<string>(m_usage.Keys);
        keys.Sort((s1, s2) => m_usage[s2].CompareTo(m_usage[s1]));
        for (int i = keys.Count - 1; i >= 0; i--)
        {
          if (!File.Exists(keys[i]))
            keys.RemoveAt(i);
        }

        if (keys.Count > 10)
          keys.RemoveRange(10, keys.Count - 10);
        return keys.ToArray();
      }
    }

    public void IncrementCounter(string filename)
    {
      // Null or empty names are not counted.
      if (string.IsNullOrEmpty(filename)) return;
      if (m_usage.ContainsKey(filename))
        m_usage[filename]++;
      else
        m_usage.Add(filename, 1);
    }

    public TemplateFileUsageCounter()
    {
      m_usage = new SerializableDictionaryStringInt();
    }

    public void Load()
    {
      // Usage tracking is disabled.
    }

    public void Save()
    {
      // Usage tracking is disabled.
    }
  }

  /// <summary>
  /// Writes
  /// &lt;dictionary&gt;&lt;item&gt;&lt;key/&gt;&lt;value/&gt;&lt;/item&gt;…&lt;/dictionary&gt;
  /// inside the serializer's root element.
  /// </summary>
  class SerializableDictionaryStringInt : Dictionary<string, int>, IXmlSerializable
  {
    #region Methods

    /// <summary>
    /// Serialize an <see cref="IDictionary" /> to a <see cref="Stream" />.
    /// </summary>
    /// <param name="dictionary">The <see cref="IDictionary" />.</param>
    /// <param name="stream">The <see cref="Stream" />.</param>
    public static void Serialize(IDictionary dictionary, Stream stream)
    {
      SerializableDictionaryStringInt xmlDictionary = new SerializableDictionaryStringInt();
      if (dictionary != null)
      {
        foreach (DictionaryEntry entry in dictionary)
        {
          // Entries with a non-string key or a non-int value are skipped.
          if (entry.Key is string && entry.Value is int)
            xmlDictionary[(string)entry.Key] = (int)entry.Value;
        }
      }

      XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionaryStringInt));
      serializer.Serialize(stream, xmlDictionary);
    }

    /// <summary>
    /// Deserialize an <see cref="IDictionary" /> from a <see cref="Stream" />.
    /// </summary>
    /// <param name="stream">The <see cref="Stream" />.</param>
    /// <returns>The deserialized <see cref="IDictionary" />.</returns>
    public static IDictionary Deserialize(Stream stream)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionaryStringInt));
      SerializableDictionaryStringInt xmlDictionary = (SerializableDictionaryStringInt)serializer.Deserialize(stream);

      return xmlDictionary;
    }

    /// <summary>
    /// This property is reserved, apply the <see cref="XmlSchemaProviderAttribute" />
    /// to the class instead.
    /// </summary>
    /// <returns>Not used.</returns>
    System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Describes the rules when reading/deserializing an xml dictionary.
    /// </summary>
    /// <param name="reader">The xml reader.</param>
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // Steps from the serializer's wrapper element onto the dictionary element.
      reader.Read();
      reader.ReadStartElement("dictionary");
      while (reader.NodeType != XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");
        string key = reader.ReadElementString("key");
        // int.Parse uses the current culture and throws on non-integer text.
        int value = int.Parse(reader.ReadElementString("value"));
        reader.ReadEndElement();
        reader.MoveToContent();

        // Add throws on a duplicate key, which aborts the whole read.
        this.Add(key, value);
      }

      reader.ReadEndElement();
    }

    /// <summary>
    /// Describes the rules when writing/serializing an xml dictionary.
    /// </summary>
    /// <param name="writer">The xml writer.</param>
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("dictionary");
      foreach (string key in this.Keys)
      {
        int value = this[key];
        writer.WriteStartElement("item");

        writer.WriteElementString("key", key);
        writer.WriteElementString("value", value.ToString());

        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    #endregion
  }
}
