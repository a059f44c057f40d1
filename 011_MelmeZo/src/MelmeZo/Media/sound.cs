/*
 * Finds sound cards and their mixer controls on Unix by running external tools and parsing their
 * text output. Cards runs pacmd list-cards and builds one Card for each listed card from its
 * properties section. Each Card runs amixer -c Index contents on the first read of Contents and
 * caches the resulting Content controls. A Content writes its Values back through amixer cset and
 * formats them for display. On any other platform both lists come back empty.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace MelmeZo.Media
{
    public class Sound
    {
        /// <summary>
        /// Each read spawns a new pacmd process and returns a newly built list.
        /// </summary>
        public static List<Card> Cards
        {
            get
            {
                List<Card> Cards = new List<Card>();

                if (System.Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    System.Diagnostics.Process ps = new System.Diagnostics.Process();
                    ps.StartInfo = new System.Diagnostics.ProcessStartInfo("/usr/bin/pacmd", "list-cards");
                    ps.StartInfo.RedirectStandardOutput = true;
                    ps.StartInfo.UseShellExecute = false;
                    ps.Start();
                    // Splitting on the "index: N" header lines leaves any text before the first
                    // card in element 0, which the loop below skips by starting at 1.
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[ ]*index: [0-9]+\n");
                    string[] cards = reg.Split(ps.StandardOutput.ReadToEnd());
                    ps.WaitForExit();


                    for (int i = 1; i < cards.Length; i++)
                    {

                        string card_i = cards[i];

                        // Matches section headers such as a tab-indented "properties:"; a
                        // section's text runs from the end of its header to the start of the next
                        // header or to the end of the segment.
                        reg = new System.Text.RegularExpressions.Regex("\\t+[\\w]{3,}:\\w*", System.Text.RegularExpressions.RegexOptions.Multiline);
                        System.Text.RegularExpressions.MatchCollection matches = reg.Matches(card_i);
                        Card card = new Card();
                        // The card is added before parsing, so a segment with no properties
                        // section still yields a Card with Index 0 and null strings.
                        Cards.Add(card);

                        foreach (System.Text.RegularExpressions.Match match in matches)
                        {
                            string name = match.Value;
                            // When no further header exists, NextMatch returns an empty match
                            // whose Index is 0, which the check below turns into "run to the end
                            // of the segment".
                            int match_end = match.NextMatch().Index;
                            if (match_end <= 0) match_end = card_i.Length;
                            string value = card_i.Substring(match.Index + name.Length, match_end - match.Index - name.Length);
                            name = name.Trim(new char[] { '\t', '\n', ' ', ':' });
                            // Only the properties section is read; every other header is skipped.
                            switch (name)
                            {
                                case "properties":

                                    // Matches property keys such as a tab-indented "alsa.card =":
                                    // at least three word characters, dots or spaces, then "=".
                                    System.Text.RegularExpressions.Regex preg = new System.Text.RegularExpressions.Regex("\\t+[\\w\\. ]{3,}=");
                                    System.Text.RegularExpressions.MatchCollection pmatches = preg.Matches(value);

                                    foreach (System.Text.RegularExpressions.Match pmatch in pmatches)
                                    {

                                        string pname = pmatch.Value;
                                        int pmatch_end = pmatch.NextMatch().Index;
                                        if (pmatch_end <= 0) pmatch_end = value.Length;
                                        string pvalue = value.Substring(pmatch.Index + pname.Length, pmatch_end - pmatch.Index - pname.Length);
                                        pname = pname.Trim(new char[] { '\t', '\n', ' ', '=' });
                                        // For a line like alsa.card = "0", pname becomes alsa.card
                                        // and trimming spaces, quotes and the newline leaves
                                        // pvalue as 0.
                                        pvalue = pvalue.Trim(new char[] { ' ', '\"', '\n' });

                                        switch (pname)
                                        {
                                            case "alsa.card":
                                                // A value that is not a number makes Convert.ToInt32
                                                // throw, and the exception escapes the Cards getter.
                                                card.Index = Convert.ToInt32(pvalue);
                                                break;

                                            case "alsa.card_name":
                                                card.Name = pvalue;
                                                break;

                                            case "alsa.long_card_name":
                                                card.Description = pvalue;
                                                break;

                                            case "alsa.driver_name":
                                                card.DriverName = pvalue;
                                                break;

                                            case "device.bus":
                                                card.Bus = pvalue;
                                                break;

                                            case "device.vendor.id":
                                                card.VendorID = pvalue;
                                                break;

                                            case "device.vendor.name":
                                                card.VendorName = pvalue;
                                                break;

                                            case "device.product.id":
                                                card.ProductID = pvalue;
                                                break;

                                            case "device.product.name":
                                                card.ProductName = pvalue;
                                                break;

                                            case "device.form_factor":
                                                card.FormFactor = pvalue;
                                                break;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }

                return Cards;
            }
        }

        /// <summary>
        /// Data filled from pacmd properties; Index is the ALSA card number later passed to amixer
        /// -c.
        /// </summary>
        public class Card
        {
            #region Properties
            public int Index;
            public string Name;
            public string Description;
            public string VendorID;
            public string VendorName;
            public string ProductName;
            public string ProductID;
            public string FormFactor;
            public string DriverName;
            public string Bus;
            #endregion

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Filled on the first read of Contents and never refreshed for this Card object.
            /// </summary>
            List<Content> mContents = null;
            public List<Content> Contents
            {
                get
                {
                    if (mContents == null)
                    {
                        mContents = new List<Content>();

                        if (System.Environment.OSVersion.Platform == PlatformID.Unix)
                        {
                            System.Diagnostics.Process ps = new System.Diagnostics.Process();
                            ps.StartInfo = new System.Diagnostics.ProcessStartInfo("/usr/bin/amixer", string.Format("-c {0} contents", Index));
                            ps.StartInfo.RedirectStandardOutput = true;
                            ps.StartInfo.UseShellExecute = false;
                            ps.Start();

                            string result = ps.StandardOutput.ReadToEnd();
                            ps.WaitForExit();

                            string[] results = result.Split('\n');

                            Content content = null;

                            foreach (string line in results)
                            {
                                // Stripping spaces and the ';', ':' and '|' markers from both ends
                                // lets indented continuation lines be recognised by the keyword
                                // they start with.
                                string oline = line.Trim(new char[] { ' ', ';', ':', '|' });

                                // A numid line starts a new Content, and the type, Item and values
                                // lines that follow refer to it through the content variable.
                                if (oline.StartsWith("numid="))
                                {
                                    // Each comma-separated key=value pair is handled on its own,
                                    // so numid=3,iface=MIXER,name='Master Playback Volume' gives
                                    // ID 3 and Name Master Playback Volume.
                                    string[] pairs = oline.Split(',');
                                    foreach (string pair in pairs)
                                    {
                                        string[] keyValue = pair.Split('=');
                                        switch (keyValue[0])
                                        {
                                            case "numid":
                                                content = new Content(this);
                                                content.ID = Convert.ToInt32(keyValue[1]);
                                                break;

                                            case "iface":
                                                break;

                                            case "name":
                                                content.Name = keyValue[1].Trim(new char[] { '\n', ' ', '\'' });
                                                break;
                                        }
                                    }
                                }
                                else if (oline.StartsWith("type="))
                                {
                                    string[] pairs = oline.Split(',');
                                    foreach (string pair in pairs)
                                    {
                                        string[] keyValue = pair.Split('=');
                                        switch (keyValue[0])
                                        {
                                            case "type":
                                                try
                                                {
                                                    // Only controls whose type exactly matches a
                                                    // VALUE_TYPE name (case-sensitive) are added to
                                                    // mContents; for any other type Enum.Parse throws,
                                                    // the catch drops the control, and its ValueType
                                                    // stays NONE.
                                                    content.ValueType = (Content.VALUE_TYPE)Enum.Parse(typeof(Content.VALUE_TYPE), keyValue[1]);
                                                    mContents.Add(content);
                                                }
                                                catch { }
                                                // Items is created only for ENUMERATED controls,
                                                // ready for the Item # lines that follow.
                                                if (content.ValueType == Content.VALUE_TYPE.ENUMERATED) content.Items = new List<string>();
                                                break;

                                            case "min":
                                                content.Min = Convert.ToInt32(keyValue[1]);
                                                break;

                                            case "max":
                                                content.Max = Convert.ToInt32(keyValue[1]);
                                                break;

                                            case "step":
                                                content.Step = Convert.ToInt32(keyValue[1]);
                                                break;

                                            // On the type line, values gives a count, not data, so
                                            // it only creates the list that the later values= line
                                            // fills.
                                            case "values":
                                                content.Values = new List<object>();
                                                break;
                                        }
                                    }
                                }
                                else if (oline.StartsWith("Item #"))
                                {
                                    // Keeps the quoted text of an item line, so Item #0 'Mic' adds
                                    // Mic; items are appended in order, so an item's position
                                    // matches its enumerated index.
                                    content.Items.Add(System.Text.RegularExpressions.Regex.Match(oline, "'.+'").Value.Trim(new char[] { '\'' }));
                                }
                                else if (oline.StartsWith("values="))
                                {
                                    // Drops the 7-character "values=" prefix; for example,
                                    // values=80,80 on an INTEGER control adds 80 twice, while a
                                    // control left at NONE adds nothing.
                                    oline = oline.Substring(7);
                                    string[] values = oline.Split(',');
                                    foreach (object value in values)
                                    {
                                        switch (content.ValueType)
                                        {
                                            // Any text other than exactly "off" counts as true.
                                            case Content.VALUE_TYPE.BOOLEAN:
                                                content.Values.Add(!value.ToString().Equals("off"));
                                                break;

                                            case Content.VALUE_TYPE.INTEGER:
                                                content.Values.Add(Convert.ToInt32(value));
                                                break;

                                            case Content.VALUE_TYPE.ENUMERATED:
                                                content.Values.Add(Convert.ToInt32(value));
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return mContents;
                }
            }


            /// <summary>
            /// One mixer control of a card; Values holds one entry for each comma-separated value
            /// amixer reported, as bool for BOOLEAN and int for INTEGER and ENUMERATED.
            /// </summary>
            public class Content
            {

                #region Properties
                public enum VALUE_TYPE
                {
                    NONE = 0,
                    INTEGER,
                    BOOLEAN,
                    ENUMERATED
                }

                public Card Card;
                public int ID;
                public string Name;
                public VALUE_TYPE ValueType = VALUE_TYPE.NONE;
                public List<object> Values = null;
                public List<string> Items = null;
                /// <summary>
                /// Defaults kept when the type line gives no min or max.
                /// </summary>
                public int Min = 0;
                public int Max = 100;
                #endregion

                public Content(Card card)
                {
                    Card = card;
                }


                int miStep = 1;
                public int Step
                {
                    get { return miStep; }
                    // Zero or negative steps are stored as 1, so Step is never below 1.
                    set { if (value <= 0) miStep = 1; else miStep = value; }
                }


                public override string ToString()
                {
                    return Name;
                }

                /// <summary>
                /// Writes Values back by starting amixer cset; the process is not waited for and
                /// its output is not read.
                /// </summary>
                public void UpdateValue()
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (object item in Values)
                    {
                        switch (ValueType)
                        {
                            case VALUE_TYPE.BOOLEAN:
                                sb.Append(",").Append(((bool)item) ? "on" : "off");
                                break;

                            case VALUE_TYPE.INTEGER:
                                sb.Append(",").Append(item.ToString());
                                break;

                            case VALUE_TYPE.ENUMERATED:
                                sb.Append(",").Append(item.ToString());
                                break;
                        }
                    }

                    // ToString(1, ...) drops the leading comma, so on card 0 a control with ID 3
                    // and Values [true, false] gives -c 0 cset numid=3 on,off; with an empty
                    // Values list the length is -1 and ToString throws.
                    string amixerarg = string.Format("-c {0} cset numid={1} {2}", Card.Index, ID, sb.ToString(1, sb.Length - 1));
                    Environment.Log("/usr/bin/amixer " + amixerarg);
                    System.Diagnostics.Process.Start("/usr/bin/amixer", amixerarg);
                }
                /// <summary>
                /// Display form of Values: localized On/Off text for BOOLEAN, numbers for INTEGER
                /// and item text for ENUMERATED, joined by ", ".
                /// </summary>
                public string ValueString
                {
                    get
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (object item in Values)
                        {
                            switch (ValueType)
                            {
                                case VALUE_TYPE.BOOLEAN:
                                    sb.Append(", ").Append(((bool)item) ? Language.GetString("On") : Language.GetString("Off"));
                                    break;

                                case VALUE_TYPE.INTEGER:
                                    sb.Append(", ").Append(item.ToString());
                                    break;

                                case VALUE_TYPE.ENUMERATED:
                                    // The stored int indexes Items, so Values [1] with Items [Mic,
                                    // Line] shows Line.
                                    sb.Append(", ").Append(Items[(int)item]);
                                    break;
                            }
                        }
                        // Removes the leading ", "; as in UpdateValue, an empty Values list makes
                        // this throw.
                        return sb.ToString(2, sb.Length - 2);
                    }
                }



            }
        }

    }
}
