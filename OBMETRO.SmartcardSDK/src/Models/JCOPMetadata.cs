/*
 * Data holders for applet metadata, nested as JCOPMetadata, then Script, ScriptData, Operation and
 * finally Metadata, with keys held separately as Key and JCOPKeyData. The classes contain only
 * fields and get/set properties, with no checks or behaviour of their own.
 */
using System;
using System.Collections.Generic;

namespace OBMETRO.SmartcardSDK.Models
{
    /// <summary>
    /// All the string constants share the "jcop." prefix, and Name is a free string that the class
    /// doesn't check against them.
    /// </summary>
    class Operation
    {
        public const string SendApdu = "jcop.send_apdu";
        public const string GetCplc = "jcop.get_cplc";
        public const string GetMifareUid = "jcop.get_mifare_uid";
        public const string Select = "jcop.select";
        public const string SelectIssuerSecurityDomain = "jcop.select_isd";
        public const string InitUpdate = "jcop.init_update";
        public const string ExtAuth = "jcop.ext_auth";
        public const string PutKey = "jcop.put_key";
        public const string GetStatus = "jcop.get_status";
        public const string SetStatus = "jcop.set_status";
        public const string UploadPackage = "jcop.upload_package";
        public const string InstallSecurityDomain = "jcop.install_security_domain";
        public const string InstallApplet = "jcop.install_applet";
        public const string ExtraditeApplet = "jcop.extradite_applet";
        public const string Delete = "jcop.delete";
        public const string ReadCombineData = "jcop.read_combine_data";

        //Things that matter (Changed) to server
        private string name;
        private Metadata metadata;
        /// <summary>
        /// The nullable fields let an unset value (null) be told apart from an explicit false or 0.
        /// </summary>
        private bool? yields_data;
        /// <summary>
        /// When set, this is an index into a block list, as in the Index-based lookups that build
        /// CardData.
        /// </summary>
        private int? data_block_index;
        private bool? optional;
        public string Name { get => name; set => name = value; }
        public Metadata Metadata { get => metadata; set => metadata = value; }
        public bool? Yields_data { get => yields_data; set => yields_data = value; }
        public int? Data_block_index { get => data_block_index; set => data_block_index = value; }
        public bool? Optional { get => optional; set => optional = value; }
    }
    /// <summary>
    /// Groups the ordered operation list of one script with the scheme and script type it belongs
    /// to.
    /// </summary>
    class ScriptData
    {
        //things that matter, server 
        private string scheme;
        private string script_type;
        private List<Operation> operations;
        public string Scheme { get => scheme; set => scheme = value; }
        public string Script_type { get => script_type; set => script_type = value; }
        public List<Operation> Operations { get => operations; set => operations = value; }
    }

    /// <summary>
    /// One named script, carrying a type and its ScriptData payload.
    /// </summary>
    class Script
    {
        //things that matter, server 
        private string name;
        private string type;
        private ScriptData data;
        /// <summary>
        /// Scripts are looked up by this name, e.g. "ValidateCard" or "ReadCard".
        /// </summary>
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }
        public ScriptData Data { get => data; set => data = value; }
    }

    /// <summary>
    /// Version is a plain int, so it reads 0 when nothing sets it.
    /// </summary>
    class JCOPKeyData
    {
        //things that matter, server 
        private int version;
        private String key_data;
        public int Version { get => version; set => version = value; }
        public string KeyData { get => key_data; set => key_data = value; }
    }

    /// <summary>
    /// Pairs a key name with its version and key data.
    /// </summary>
    class Key
    {
        //things that matter, server 
        private String name;
        private JCOPKeyData data;
        public string Name { get => name; set => name = value; }
        public JCOPKeyData Data { get => data; set => data = value; }
    }


    /// <summary>
    /// Top-level metadata for a single applet, combining its application list, scripts, keys and
    /// standard non-volatile size.
    /// </summary>
    class JCOPMetadata
    {
        /// <summary>
        /// These lists stay null until they are assigned, because nothing here creates them.
        /// </summary>
        private List<String> applications;
        private List<Script> scripts;
        private List<Key> keys;
        private int nv_bytes_standard;

        public List<String> Applications { get => applications; set => applications = value; }
        public List<Script> Scripts { get => scripts; set => scripts = value; }
        public List<Key> Keys { get => keys; set => keys = value; }
        /// <summary>
        /// Size in bytes of the applet's standard non-volatile area, passed to the card checksum and raw read.
        /// </summary>
        public int NVBytesStandard { get => nv_bytes_standard; set => nv_bytes_standard = value; }
    }
}
