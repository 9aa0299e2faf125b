// The settings that frmMain reads from sample.xml (LoadSettings, XmlSerializer).
namespace sEpendyseis_AA411_B
{
    /// <summary>
    /// Root of the settings document: each public field binds to the XML child element of the same
    /// name, and nested sections and row arrays follow the same rule down to string leaves.
    /// </summary>
    public class ependyseisAA411B
    {
        public string mBrowser;
        /// <summary>
        /// Read as an integer, so a non-numeric value such as "fast" makes reading fail with
        /// InvalidOperationException instead of falling back to a default.
        /// </summary>
        public int mSpeed;
        public string mUsername;
        public string mPassword;
        /// <summary>
        /// Used only when the XML has no mUrl element; a present element replaces it, which is how
        /// tests point the program at another address.
        /// </summary>
        public string mUrl = "https://www.ependyseis.gr/mis/";
        /// <summary>
        /// The step sections have no initializer, so a section absent from the XML stays null after
        /// reading.
        /// </summary>
        public ependyseisStep03 Step03;
        public ependyseisStep04 Step04;
        public ependyseisStep08 Step08;
    }

    public class ependyseisStep03
    {
        public ependyseisStep03Itm03 itm03;
        public ependyseisStep03Itm03b itm03b;
    }

    public class ependyseisStep03Itm03
    {
        /// <summary>
        /// Kept as strings with no parsing, so each value passes on exactly as written in the XML.
        /// </summary>
        public string itm03DateVal1;
        public string itm03IntVal1;
        public string itm03IntVal2;
        public string itm03IntVal3;
        public string itm03IntVal4;
        public string itm03IntVal5;
        public string itm03IntVal6;
        public string itm03IntVal7;
        public string itm03IntVal8;
        public string itm03IntVal9;
        public string itm03IntVal10;
    }

    public class ependyseisStep03Itm03b
    {
        /// <summary>
        /// Same rule as the item above: text only, no conversion when read.
        /// </summary>
        public string itm03bIntVal1;
        public string itm03bIntVal2;
        public string itm03bIntVal3;
        public string itm03bIntVal4;
        public string itm03bIntVal5;
        public string itm03bIntVal6;
        public string itm03bIntVal7;
        public string itm03bIntVal8;
        public string itm03bIntVal9;
        public string itm03bDecVal1;
        public string itm03bDecVal2;
        public string itm03bDecVal3;
        public string itm03bDecVal4;
        public string itm03bDecVal5;
        public string itm03bDecVal6;
        public string itm03bDecVal7;
    }

    public class ependyseisStep04
    {
        public ependyseisStep04Itm04b itm04b;
    }

    public class ependyseisStep04Itm04b
    {
        /// <summary>
        /// Four lists of rows, one per kind; a kind absent from the XML leaves its array null, and
        /// rows keep the order they have in the file.
        /// </summary>
        public ependyseisStep04Itm04bFytiki[] fytiki;
        public ependyseisStep04Itm04bZoiki[] zoiki;
        public ependyseisStep04Itm04bMelissok[] melissok;
        public ependyseisStep04Itm04bShrotrofia[] shrotrofia;
    }

    public class ependyseisStep04Itm04bFytiki
    {
        public string f_selGen;
        public string f_GenCode;
        public string f_Code;
        public string f_Surface;
        public string f_OwnershipPct;
        public string f_ProductionType;
        public string f_ProductionMethod;
        public string f_NewCaltivation;
    }

    public class ependyseisStep04Itm04bZoiki
    {
        /// <summary>
        /// Leaf names carry a z_ or f_ prefix in front of the name of the form field they fill.
        /// </summary>
        public string z_FarmCode;
        public string z_Location;
        public string z_GenCode;
        public string z_Code;
        public string z_CattleCount;
        public string z_ProductionType;
        public string z_ProductionMethod;
    }

    public class ependyseisStep04Itm04bMelissok
    {
        /// <summary>
        /// Shares member names and the z_ prefix with the animal rows but has no code fields.
        /// </summary>
        public string z_FarmCode;
        public string z_Location;
        public string z_CattleCount;
        public string z_ProductionMethod;
        public string z_ProductionType;
    }

    public class ependyseisStep04Itm04bShrotrofia
    {
        public string z_FarmCode;
        public string z_Location;
        public string z_CattleCount;
        public string z_ProductionMethod;
        public string z_ProductionType;
    }

    public class ependyseisStep08
    {
        /// <summary>
        /// One entry per document to attach, in file order.
        /// </summary>
        public ependyseisStep08Attachment[] itm08;
        public ependyseisStep08Itm08b itm08b;
    }

    public class ependyseisStep08Attachment
    {
        /// <summary>
        /// Member names repeat the element names of the XML exactly, so renaming one stops existing
        /// files from filling it.
        /// </summary>
        public string step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_cmbADS_DocumentCode;
        public string step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_txtADS_Description;
        public string step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_txtADS_Comments;
        /// <summary>
        /// Holds the path of a local file to upload, not a value typed into the form.
        /// </summary>
        public string step8_uwtContainer__ctl0_tab8_1_myListView_ctrl0_fileUpload;
    }

    public class ependyseisStep08Itm08b
    {
        /// <summary>
        /// Text values, read without conversion like those of step 03.
        /// </summary>
        public string itm08bIntVal1;
        public string itm08bIntVal2;
        public string itm08bIntVal3;
        public string itm08bIntVal4;
        public string itm08bIntVal5;
    }
}
