/*
 * Reads a license file, decrypts its bytes with LicenseContentDecryptor, decodes them as UTF-8 and
 * parses the XML into a new LicenseXml. That object holds the license element's outer XML and the
 * signature element's text. Read or decrypt exceptions make LoadFrom return null, while XML load
 * failures and missing nodes are recorded in the returned object's Errors. Getlines turns the raw
 * text and any errors into display lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

class LicenseXml
{
    public string LicenseText;
    public string SignatureText;
    public string RawString;

    /// <summary>
    /// Parse problems are collected here instead of being thrown, and Getlines appends them after
    /// the raw text.
    /// </summary>
    public List<String> Errors;


    public LicenseXml()
    {
        Errors = new List<string>();
    }

    /// <summary>
    /// Returns a new LicenseXml rather than filling this one, and any exception thrown while
    /// reading, decrypting or building yields null.
    /// </summary>
    public LicenseXml LoadFrom(string filePath)
    {
        try
        {
            byte[] bytes = File.ReadAllBytes(filePath);

            LicenseContentDecryptor contentDescrypter = new LicenseContentDecryptor();

            // read license bytes
            byte [] aOut = contentDescrypter.DecryptString(bytes);

            // convert license bytes to string
            string outerString = System.Text.UTF8Encoding.UTF8.GetString(aOut);

            return CreateFrom(outerString);
        }
        catch (Exception)
        { return null; }
    }

    /// <summary>
    /// With two errors the result has six lines: the raw text, a blank line, the opening banner,
    /// both errors and the closing banner.
    /// </summary>
    public string[] Getlines()
    {
        var Lines = new List<string>();
        Lines.Add(RawString);

        if (Errors.Count > 0)
        {
            Lines.Add("");
            Lines.Add("**********   Errors   **********");
            Lines.AddRange(Errors);
            Lines.Add("**********     end    **********");
        }

        return Lines.ToArray();
    }

    /// <summary>
    /// The parameter holds the decrypted text. RawString is set on this instance, and the returned
    /// object is a fresh one.
    /// </summary>
    private LicenseXml CreateFrom(string filePath)
    {
        var core = new LicenseXml();

        RawString = filePath;

        var docIn = new XmlDocument();
        // With no resolver, LoadXml does not fetch external resources that the document refers to.
        docIn.XmlResolver = null;

        try
        {
            string startTag = "<melremexLicense>";

            string subString = "";
            // Text that already starts with the root tag is loaded unchanged.
            if (filePath.StartsWith(startTag))
                subString = filePath;
            else
                subString = "{startTage}{xmlString}";

            docIn.LoadXml(subString);
        }
        catch (Exception ex)
        {
            // On a load failure the returned object carries only this error: LicenseText and
            // SignatureText stay null and RawString is not copied.
            core.Errors.Add(ex.ToString());

            return core;
        }

        var rootNode = docIn["melremexLicense"];

        ParseLicenseNode(rootNode["license"], core);
        ParseSignature(rootNode["licenseSignature"], core);

        // Copied so that Getlines on the returned object shows the source text.
        core.RawString = RawString;

        return core;
    }

    private void ParseLicenseNode(XmlElement node, LicenseXml core)
    {
        if (node == null)
        {
            core.Errors.Add("missing license node");
            return;
        }

        // OuterXml keeps the license element's own tags, whereas the signature keeps only its
        // inner text.
        core.LicenseText = node.OuterXml;
    }

    private void ParseSignature(XmlElement node, LicenseXml core)
    {
        if (node == null)
        {
            core.Errors.Add("missing signature node");
            return;
        }

        core.SignatureText = node.InnerText;
    }
}
