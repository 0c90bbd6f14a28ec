/*
 * Keeps open Word documents in a process-wide cache keyed by session ID and runs edits on them by
 * that ID. CreateWord (from a template) or OpenWord (from bytes) loads a document and returns its
 * session ID. Substitution, table, text, bookmark and style calls find the document through
 * GetWord and pass the work to it. GetDocxFile returns the finished bytes and drops the entry,
 * while CloseWord drops it without output. Because the cache is static, every DocxManager instance
 * sees the same sessions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using cz.belletix.OpenXML;
using cz.belletix.OpenXML.LibXLSX;
using System.Configuration;

namespace EldeRio
{
  public class DocxManager
  {
    private static ConcurrentDictionary<string, DOCX> mDocxCache;
    /// <summary>
    /// Created lazily. CompareExchange stores a new dictionary only while the field is still null,
    /// so callers racing on first use all end up with the same instance.
    /// </summary>
    private static IDictionary<string, DOCX> DocxCache {
      get {
        if (mDocxCache == null)
          Interlocked.CompareExchange(ref mDocxCache, new ConcurrentDictionary<string, DOCX>(), null);
        return mDocxCache;
      }
    }

    /// <summary>
    /// An unknown session ID makes the dictionary indexer throw, and a null entry throws directly.
    /// Both surface as the same session-expired exception, with the first error kept as the inner
    /// exception.
    /// </summary>
    private DOCX GetWord(string SessionID) {
      try {
        DOCX Doc = DocxCache[SessionID];
        if (Doc != null)
          return Doc;
        else
          throw new Exception("Platnost session vypršela");
      }
      catch (Exception e) {
        throw new Exception("Platnost session vypršela", e);
      }
    }

    public string CreateWord(string templateName) {
      try {
        DOCX Doc = new DOCX(ConfigurationManager.AppSettings["OpenXmlTemporaryDirectory"], ConfigurationManager.AppSettings["OpenXmlTemplateDirectory"], templateName);
        // Add through the IDictionary interface throws if the session ID is already present, and
        // then no ID is returned.
        DocxCache.Add(Doc.SessionID, Doc);
        return Doc.SessionID;
      }
      catch (Exception e) {
        throw new Exception(e.Message, e);
      }
    }

    public string OpenWord(byte[] fileContent) {
      try {
        DOCX Doc = new DOCX(ConfigurationManager.AppSettings["OpenXmlTemporaryDirectory"], fileContent);
        DocxCache.Add(Doc.SessionID, Doc);
        return Doc.SessionID;
      }
      catch (Exception e) {
        throw new Exception(e.Message, e);
      }
    }


    public void Susbstitute(string SessionID, string[] keys, string[] values) {
      // The arrays pair by index, so keys[i] is replaced by values[i]. A repeated key makes
      // Dictionary.Add throw before any substitution reaches the document.
      if (keys.Length != values.Length)
        throw new Exception("Keys and valeus must be in exact length");
      Dictionary<string, string> dict=new Dictionary<string,string>();
      for (int i=0;i<keys.Length;i++){
        dict.Add(keys[i],values[i]);
      }
      GetWord(SessionID).Substitute(dict);
    }

    public void Susbstitute2(string SessionID, DataTable KeyValueTable) {

      Dictionary<string, string> dict = new Dictionary<string, string>();
      // The table needs columns named key and value. ToString turns DBNull into an empty string,
      // and a repeated key throws as in Susbstitute.
      foreach (DataRow row in KeyValueTable.Rows) {
        dict.Add(row["key"].ToString(), row["value"].ToString());
      }
      GetWord(SessionID).Substitute(dict);
    }

    public void AddTable(string SessionID, string TemplateName, string PlaceMark, DataTable data, bool Header) {
      GetWord(SessionID).AddTable(TemplateName, PlaceMark, data, Header);
    }
    public void AddTable2(string SessionID, string TemplateName, string PlaceMark, DataSet data, bool Header) {
      // Only the first table of the DataSet is used.
      GetWord(SessionID).AddTable(TemplateName, PlaceMark, data.Tables[0], Header);
    }

    public void AddTableRow(string SessionID, string PlaceMark, string[] Texts, cz.belletix.OpenXML.LibXLSX.DOCX.CellBorder[] Borders, bool CopyLastBorder) {
      GetWord(SessionID).AddTableRow(PlaceMark, Texts, Borders, CopyLastBorder);
    }

    public void AddTableRowShade(string SessionID, string PlaceMark, string[] Texts, cz.belletix.OpenXML.LibXLSX.DOCX.CellBorder[] Borders, bool CopyLastBorder, string Shade) {
      GetWord(SessionID).AddTableRowShade(PlaceMark, Texts, Borders, CopyLastBorder, Shade);
    }

    public void DeleteTableTemplate(string SessionID, string TemplateName) {
      GetWord(SessionID).DeleteTableTemplate(TemplateName);
    }

    public void DeleteTableRowTemplate(string SessionID, string TemplateName) {
      GetWord(SessionID).DeleteTableRowTemplate(TemplateName);

    }

    public void AddText(string SessionID, string PlaceMark, params string[] Text) {
      GetWord(SessionID).AddText(PlaceMark, Text);
    }
    public void AddText2(string SessionID, string PlaceMark, params cz.belletix.OpenXML.LibXLSX.DOCX.Paragraph[] Text) {
      GetWord(SessionID).AddText(PlaceMark, Text);
    }

    public bool CheckBookMarks(string SessionID, string[] names) {
      return GetWord(SessionID).CheckBookmarks(names);
    }

    public void InsertBeforePlacemark(string SessionID, string SessionIDBookMark, string BookMark, string PlaceMark) {
      // Both sessions must be open in the cache: the content named by BookMark comes from the
      // SessionIDBookMark document and goes into the SessionID document.
      GetWord(SessionID).InsertBeforePlacemark(GetWord(SessionIDBookMark), BookMark, PlaceMark);
    }

    public void SetParagraphStyle(string SessionID, string PlaceMark, string StyleName) {
      GetWord(SessionID).SetParagraphStyle(PlaceMark, StyleName);
    }

    public void DeletePlaceMark(string SessionID, string PlaceMark) {
      GetWord(SessionID).DeletePlaceMark(PlaceMark);
    }


    public byte[] GetDocxFile(string SessionID) {
      try {
        // The entry is removed only after the bytes are produced. If GetOpenXMLFile throws, the
        // session stays cached until CloseWord removes it.
        byte[] retBlob = GetWord(SessionID).GetOpenXMLFile();
        DocxCache.Remove(SessionID);
        return retBlob;
      }
      catch (Exception e) {
        throw new Exception(e.Message, e);
      }
    }

    public void CloseWord(string SessionID) {
      try {
        // Removing an ID that is not cached returns false without throwing, so calling CloseWord
        // twice is harmless.
        DocxCache.Remove(SessionID);
      }
      catch (Exception e) {
        throw new Exception(e.Message, e);
      }
    }
  }
}
