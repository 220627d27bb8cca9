/*
 * Looks up a word through a remote dictionary service and fills a DataGridView with the decoded
 * results. translate clears the grid, shows a placeholder row and runs the service call on a
 * BackgroundWorker. When the call finishes, showResult runs on the grid's UI thread and drops
 * results that a newer request has replaced. It then decodes each returned row (Base64, then a
 * cyclic XOR with a fixed key, then UTF-8) and splits it on semicolons. Numeric class, category,
 * usage and region ids are turned into bracketed labels, from one of two sets of lookup tables
 * chosen by the script of the headword.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using com.dalvarel.spellchecker.PelribexToliService;

namespace com.dalvarel.spellchecker
{
    /// <summary>
    /// Only one instance exists per process: the constructor is private and getInstance creates the
    /// object on first use, so the lookup tables and the service client are shared by every caller.
    /// </summary>
    class Translation
    {
        /// <summary>
        /// All requests go through this single client, and the worker locks on it so that
        /// overlapping translate calls reach the service one at a time.
        /// </summary>
        private readonly PelribexDictService srv;
        /// <summary>
        /// decodeRow XORs every decoded byte with this key, wrapping around its length, so changing
        /// any character makes every row the service returns unreadable.
        /// </summary>
        private const string key = "xbnoiuasdfmnb";
        /// <summary>
        /// These tables map numeric ids from a result row to short labels. The _en tables are used
        /// when the headword is not Cyrillic and the _mn tables when it is. Ids are not contiguous,
        /// and an id with no entry produces an empty label.
        /// </summary>
        private readonly Dictionary<int, string> cat_en;
        private readonly Dictionary<int, string> cat_mn;
        private readonly Dictionary<int, string> cls_en;
        private readonly Dictionary<int, string> cls_mn;
        private readonly Dictionary<int, string> rgn_en;
        private readonly Dictionary<int, string> rgn_mn;
        private readonly Dictionary<int, string> usg_en;
        private readonly Dictionary<int, string> usg_mn;
        /// <summary>
        /// Both fonts are created once and reused by every group row and header row, instead of
        /// creating a new Font for each row.
        /// </summary>
        private readonly Font groupFont = new Font("Microsoft Sans Serif", 9, FontStyle.Bold);
        private readonly Font headerFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);

        /// <summary>
        /// The tables must be filled before the instance is published, because
        /// parseSourceFromResult reads them without checking whether they are ready.
        /// </summary>
        private Translation()
        {
            cls_en = new Dictionary<int, string>();
            cls_mn = new Dictionary<int, string>();
            cat_en = new Dictionary<int, string>();
            cat_mn = new Dictionary<int, string>();
            rgn_en = new Dictionary<int, string>();
            rgn_mn = new Dictionary<int, string>();
            usg_en = new Dictionary<int, string>();
            usg_mn = new Dictionary<int, string>();

            // Dictionary.Add throws on a repeated key, so a duplicate id in fillDicWithData would
            // make the constructor, and so getInstance, throw.
            fillDicWithData();

            srv = new PelribexDictService();
            // Assigns an explicit WebProxy object to the client rather than leaving the default
            // proxy setting in place.
            srv.Proxy = new WebProxy();
        }

        /// <summary>
        /// The English and Cyrillic entries are added in mixed order, which is harmless because
        /// only the key matters. Each id may be added only once per table. For example, 43 is added
        /// once to cat_mn and once to cat_en, in separate statements.
        /// </summary>
        private void fillDicWithData()
        {
            cat_en.Add(24, "mari.");
            cat_en.Add(23, "lit.");
            cat_en.Add(22, "graph.");
            cat_en.Add(21, "cook.");
            cat_en.Add(19, "geog.");
            cat_en.Add(20, "geol.");
            cat_en.Add(17, "edu.");
            cat_en.Add(16, "exch.");
            cat_en.Add(15, "bioch.");
            cat_en.Add(14, "biol.");
            cat_en.Add(13, "bibl.");
            cat_en.Add(12, "const.");
            cat_en.Add(11, "bank.");
            cat_en.Add(10, "astr.");
            cat_en.Add(9, "arch.");
            cat_en.Add(8, "archa.");
            cat_en.Add(7, "anthr.");
            cat_en.Add(6, "anat.");
            cat_en.Add(5, "med.");
            cat_en.Add(4, "zool.");
            cat_en.Add(3, "autom.");
            cat_en.Add(2, "admin.");
            cat_en.Add(1, "phon.");


            cat_mn.Add(94, "мех.");
            cat_mn.Add(93, "цаг.");
            cat_mn.Add(92, "тел.");
            cat_mn.Add(91, "санс.");
            cat_mn.Add(90, "нис.");
            cat_mn.Add(89, "даат.");
            cat_mn.Add(84, "эрх.");
            cat_mn.Add(82, "эрд.");
            cat_mn.Add(80, "эмн.");
            cat_mn.Add(79, "эмз.");
            cat_mn.Add(78, "эл.");
            cat_mn.Add(77, "эд.");
            cat_mn.Add(76, "шүл.");
            cat_mn.Add(74, "шаш.");
            cat_mn.Add(73, "шат.");
            cat_mn.Add(72, "цэрг.");
            cat_mn.Add(71, "хэлз.");
            cat_mn.Add(70, "хэл.");
            cat_mn.Add(69, "хэвл.");
            cat_mn.Add(68, "хууль.");
            cat_mn.Add(67, "худ.");
            cat_mn.Add(66, "хөгж.");
            cat_mn.Add(65, "хим.");
            cat_mn.Add(64, "фото.");

            cat_mn.Add(62, "фил.");
            cat_mn.Add(61, "физиол.");
            cat_mn.Add(60, "физ.");
            cat_mn.Add(59, "уул.");
            cat_mn.Add(58, "урл.");
            cat_mn.Add(57, "ург.");
            cat_mn.Add(56, "улстөр.");
            cat_mn.Add(55, "түүх.");
            cat_mn.Add(53, "тех.");
            cat_mn.Add(52, "театр.");
            cat_mn.Add(51, "сэтг.");
            cat_mn.Add(50, "спорт.");
            cat_mn.Add(49, "сүм.");
    
            cat_mn.Add(46, "санх.");
            cat_mn.Add(45, "радио.");
            cat_mn.Add(44, "палеонт.");
   
            cat_mn.Add(42, "нябо.");
            cat_mn.Add(40, "нийгэм.");
            cat_mn.Add(39, "мет.");
            cat_mn.Add(38, "мат.");
            cat_mn.Add(37, "мал.");
            cat_mn.Add(36, "лог.");
            cat_mn.Add(35, "бөс.");
            cat_mn.Add(34, "комп.");
            cat_mn.Add(33, "кино.");
            cat_mn.Add(32, "багл.");
            cat_mn.Add(31, "үдс.");
            cat_mn.Add(30, "жхс.");
            cat_mn.Add(29, "цагу.");
            cat_mn.Add(28, "инж.");
            
            cat_mn.Add(26, "зур.");
            cat_mn.Add(25, "дом.");
            cat_mn.Add(24, "дал.");
            cat_mn.Add(23, "уз.");
            cat_mn.Add(22, "граф.");
            cat_mn.Add(21, "хоол.");
            cat_mn.Add(20, "геол.");
            cat_mn.Add(19, "газар.");
            
            cat_mn.Add(17, "бол.");
            cat_mn.Add(16, "бирж.");
            cat_mn.Add(15, "биохим.");
            cat_mn.Add(14, "биол.");
            cat_mn.Add(13, "библ.");
            cat_mn.Add(12, "бар.");
            cat_mn.Add(11, "банк.");
            cat_mn.Add(10, "астр.");
            cat_mn.Add(9, "архит.");
            cat_mn.Add(8, "археол.");
            cat_mn.Add(7, "антр.");
            cat_mn.Add(6, "анат.");
            cat_mn.Add(5, "анагаах.");
            cat_mn.Add(4, "амьт.");
            cat_mn.Add(3, "амаш.");
           
            cat_mn.Add(1, "авиа.");
            cat_mn.Add(2, "захир.");
            cat_mn.Add(88, "бакт.");



            cat_en.Add(25, "legend.");
            cat_en.Add(26, "paint.");
            cat_en.Add(28, "eng.");
            cat_en.Add(29, "meteo.");
            cat_en.Add(30, "metr.");
            cat_en.Add(31, "myth.");
            cat_en.Add(32, "pack.");
            cat_en.Add(33, "kino.");
            cat_en.Add(34, "comp.");
            cat_en.Add(35, "textil.");
            cat_en.Add(36, "log.");
            cat_en.Add(37, "vet.");
            cat_en.Add(38, "math.");
            cat_en.Add(39, "met.");
            cat_en.Add(40, "social.");
            cat_en.Add(42, "acc.");
            cat_en.Add(44, "orys.");
            cat_en.Add(45, "radio");
            cat_en.Add(46, "finan.");
            cat_en.Add(49, "eccl.");
            cat_en.Add(50, "sp.");
            cat_en.Add(51, "psych.");
            cat_en.Add(52, "theat.");
            cat_en.Add(53, "tech.");
            cat_en.Add(55, "his.");
            cat_en.Add(56, "pol.");
            cat_en.Add(57, "bot.");
            cat_en.Add(58, "art.");
            cat_en.Add(59, "min.");
            cat_en.Add(60, "phys.");
            cat_en.Add(61, "physi.");
            cat_en.Add(62, "phil.");

            cat_mn.Add(43, "геом.");
            cat_en.Add(64, "phot.");
            cat_en.Add(65, "chem.");
            cat_en.Add(66, "mus.");
            cat_en.Add(67, "comm.");
            cat_en.Add(68, "law.");
            cat_en.Add(69, "publ.");
            cat_en.Add(70, "ling.");
            cat_en.Add(71, "gramm.");
            cat_en.Add(72, "milit.");
            cat_en.Add(73, "ches.");
            cat_en.Add(74, "rel.");
            cat_en.Add(76, "poem");
            cat_en.Add(77, "econ.");
            cat_en.Add(78, "el.");
            cat_en.Add(79, "pharm.");
            cat_en.Add(80, "amb.");
            cat_en.Add(43, "geom.");
            cat_en.Add(82, "mine.");

            cat_en.Add(84, "leg.");

            cat_en.Add(88, "bact.");
            cat_en.Add(89, "insur.");
            cat_en.Add(90, "aero");
            cat_en.Add(91, "cosm.");
            cat_en.Add(92, "tel.");
            cat_en.Add(93, "time");
            cat_en.Add(94, "mec.");

            cat_mn.Add(97, "байгал.");
            cat_en.Add(97, "env.");

            cat_en.Add(98, "stat.");
            cat_mn.Add(98, "стат.");

            cat_en.Add(99, "agr.");
            cat_mn.Add(99, "газ.");

            cat_en.Add(100, "entom.");
            cat_mn.Add(100, "шавьж");


            // Word-class ids 1 to 16 exist in both class tables, so every class id in that range
            // gets a label in either branch.
            cls_en.Add(1, "noun");
            cls_en.Add(2, "verb");
            cls_en.Add(3, "adjective");
            cls_en.Add(4, "adverb");
            cls_en.Add(5, "preposition");
            cls_en.Add(6, "pronoun");
            cls_en.Add(7, "conjunction");
            cls_en.Add(8, "third person verb");
            cls_en.Add(9, "numeral");
            cls_en.Add(10, "plural");
            cls_en.Add(11, "abbreviation");
            cls_en.Add(12, "modal verb");
            cls_en.Add(13, "collocation");
            cls_en.Add(14, "equal sense");
            cls_en.Add(15, "singular");

            cls_mn.Add(1, "Нэр үг");
            cls_mn.Add(2, "Үйл үг");
            cls_mn.Add(3, "Тэмдэг нэр");
            cls_mn.Add(4, "Үйлт нэр");
            cls_mn.Add(5, "Угтвар үг");
            cls_mn.Add(6, "Төлөөний нэр");
            cls_mn.Add(7, "Холбоос үг");
            cls_mn.Add(8, "Гуравдугаар биед хувирсан үйл үг");
            cls_mn.Add(9, "Тооны нэр");
            cls_mn.Add(10, "Олон тоо");
            cls_mn.Add(11, "Товчлол");
            cls_mn.Add(12, "Баймж үйл үг");
            cls_mn.Add(13, "Холбоо үг");
            cls_mn.Add(14, "Адил утга");
            cls_mn.Add(15, "Нэг тоо");
            cls_en.Add(16, "Suffix");
            cls_mn.Add(16, "Дагавар");


            // Both region tables hold the same Latin labels, so a region id gives the same text
            // whatever the headword's script. Id 18 is absent from both and produces no label.
            rgn_en.Add(1, "A.Ind.");
            rgn_en.Add(2, "Amer.");
            rgn_en.Add(3, "Aust.");
            rgn_en.Add(4, "Brit.");
            rgn_en.Add(5, "Canad.");
            rgn_en.Add(6, "Ire.");
            rgn_en.Add(7, "N.Z.");
            rgn_en.Add(8, "Scot.");
            rgn_en.Add(9, "S.A.");
            rgn_en.Add(10, "Gre.");
            rgn_en.Add(11, "Ogre.");
            rgn_en.Add(12, "Ger.");
            rgn_en.Add(13, "Spa.");
            rgn_en.Add(14, "Ita.");
            rgn_en.Add(15, "Lat.");
            rgn_en.Add(16, "Fre.");
            rgn_en.Add(17, "Rus.");
            rgn_en.Add(19, "Jap.");
            rgn_en.Add(20, "Ara.");
            rgn_en.Add(21, "Mon.");
            rgn_en.Add(22, "Umon.");

            rgn_mn.Add(1, "A.Ind.");
            rgn_mn.Add(2, "Amer.");
            rgn_mn.Add(3, "Aust.");
            rgn_mn.Add(4, "Brit.");
            rgn_mn.Add(5, "Canad.");
            rgn_mn.Add(6, "Ire.");
            rgn_mn.Add(7, "N.Z.");
            rgn_mn.Add(8, "Scot.");
            rgn_mn.Add(9, "S.A.");
            rgn_mn.Add(10, "Gre.");
            rgn_mn.Add(11, "Ogre.");
            rgn_mn.Add(12, "Ger.");
            rgn_mn.Add(13, "Spa.");
            rgn_mn.Add(14, "Ita.");
            rgn_mn.Add(15, "Lat.");
            rgn_mn.Add(16, "Fre.");
            rgn_mn.Add(17, "Rus.");
            rgn_mn.Add(19, "Jap.");
            rgn_mn.Add(20, "Ara.");
            rgn_mn.Add(21, "Mon.");
            rgn_mn.Add(22, "Umon.");

            // Usage ids 1 to 11 exist in both usage tables.
            usg_en.Add(1, "coll.");
            usg_en.Add(2, "fam.");
            usg_en.Add(3, "fig.");
            usg_en.Add(4, "form.");
            usg_en.Add(5, "hum.");
            usg_en.Add(6, "obs.");
            usg_en.Add(7, "pej.");
            usg_en.Add(8, "poet.");
            usg_en.Add(9, "sl.");
            usg_en.Add(10, "vulg.");

            usg_mn.Add(1, "яриа.");
            usg_mn.Add(2, "хэвш.");
            usg_mn.Add(3, "шилж.");
            usg_mn.Add(4, "алба.");
            usg_mn.Add(5, "хош.");
            usg_mn.Add(6, "хэрг.");
            usg_mn.Add(7, "дорм.");
            usg_mn.Add(8, "шүл.");
            usg_mn.Add(9, "этг.");
            usg_mn.Add(10, "бүд.");
            usg_en.Add(11, "hon.");
            usg_mn.Add(11, "хүндэт.");
        }

        private static Translation instance;

        /// <summary>
        /// Creates the instance lazily on the first call and returns the same object on every later
        /// call.
        /// </summary>
        public static Translation getInstance()
        {
            if (instance == null)
            {
                instance = new Translation();
            }

            return instance;
        }

        /// <summary>
        /// Reverses the service's encoding in three steps: Base64 to bytes, XOR with the key, then
        /// UTF-8 to text. Input that is not valid Base64 throws FormatException, and showResult's
        /// catch handles it.
        /// </summary>
        private string decodeRow(string cipherText)
        {
            byte[] textBytes = Convert.FromBase64String(cipherText);
            byte[] plainText = xor(textBytes, key);
            return Encoding.UTF8.GetString(plainText);
        }

        /// <summary>
        /// Because XOR is its own inverse, this routine both encodes and decodes. The key index
        /// wraps with a modulo, so with the 13-character key, byte 13 is XORed with key[0] again.
        /// </summary>
        private byte[] xor(byte[] text, string key)
        {
            byte[] output = new byte[text.Length];
            for (int i = 0; i < text.Length; ++i)
                output[i] = (byte)(text[i] ^ key[i % key.Length]);
            return output;
        }

        /// <summary>
        /// Returns immediately. The grid is updated later on its own thread, so callers must not
        /// expect results when this method returns.
        /// </summary>
        public void translate(string word, DataGridView view)
        {
            // Clears the previous results and shows a waiting row, which showResult removes when
            // the call completes.
            view.Rows.Clear();
            addRowToView("Хайж байна...", view);

            BackgroundWorker worker = new BackgroundWorker();
            // Stores the worker in the grid's Tag as the marker of the current request. A later
            // call overwrites it, and showResult then ignores this worker's result.
            view.Tag = worker;
            worker.DoWork += (sender, e) =>
            {
                // DoWork runs on a thread-pool thread. The lock serialises calls on the shared
                // client, and the returned value becomes e.Result for the completion handler.
                lock (srv)
                {
                    e.Result = srv.getWordFromPelribexDict(word, "mnen");
                }
            };

            // The grid may only be touched on the thread that created it, so the display work is
            // wrapped in a delegate and run on that thread.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                MethodInvoker invoker = new MethodInvoker(() =>
                {
                    showResult(worker, e, view);
                });
                try
                {
                    // BeginInvoke queues the delegate on the grid's thread without waiting. When
                    // no marshalling is needed, the delegate is run directly.
                    if (view.InvokeRequired)
                    {
                        view.BeginInvoke(invoker);
                    }
                    else
                    {
                        invoker.Invoke();
                    }
                }
                catch (Exception ex)
                {
                    // A failure while dispatching, for example when the grid's handle no longer
                    // exists, is only logged.
                    Utility.writeLog(ex.Message, true);
                }
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Must run on the grid's thread. It handles the outcomes in this order: a stale or
        /// disposed view, a service error, a null result, a single-element result, and then the
        /// full list.
        /// </summary>
        private void showResult(BackgroundWorker worker, RunWorkerCompletedEventArgs e, DataGridView view)
        {
            // Ignores the result if the grid was disposed, or if another translate call has put a
            // different worker in Tag since this one started.
            if (view.IsDisposed || view.Tag != worker)
            {
                return;
            }

            // Clears the request marker so the same result cannot be applied twice.
            view.Tag = null;

            view.Rows.Clear();
            // A service exception arrives through e.Error. It is logged, and the grid shows the
            // same not-found message used for empty results.
            if (e.Error != null)
            {
                Utility.writeLog(e.Error.Message, true);
                addRowToView("Үр дүн олдсонгүй", view);
                return;
            }

            int count = 0;

            try
            {
                // The service result is cast to a string array. Each element is one encoded row.
                string[] rows = (string[])e.Result;

                if (rows == null)
                {
                    addRowToView("Үр дүн олдсонгүй", view);
                    return;
                }

                // The column is created only when the grid has none, so repeated lookups do not
                // add extra columns.
                addColumnToView(view);

                // A one-element result is shown as not found, after the column has been added.
                if (rows.Length == 1)
                {
                    addRowToView("Үр дүн олдсонгүй", view);
                    return;
                }

                // An unlabelled group row is added before the results as a spacer.
                addGroupToView("", view);

                // count grows for every element, separators included. It drives both the "Exact
                // results" heading and the cap on how many rows are shown.
                foreach (String row in rows)
                {
                    count++;
                    string result = decodeRow(row);

                    // A decoded row starting with ten dashes marks where a further group begins,
                    // and it is shown as a "Same results" heading instead of an entry.
                    if (isSeparator(result))
                    {
                        addGroupToView("Same results", view);
                    }
                    else
                    {
                        // The "Exact results" heading appears only when the very first element is
                        // an entry. If the first element is a separator, no such heading is shown.
                        if (count == 1)
                        {
                            addGroupToView("Exact results", view);
                        }

                        addToView(result, view);

                        // The loop stops after a non-separator entry has been added with count
                        // above 20. For example, with no separators, entries 1 to 21 are shown and
                        // the rest are skipped. Separators never trigger the stop.
                        if (count > 20)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed row, such as bad Base64, a missing field or a non-numeric id, stops
                // the loop. Rows already added stay in the grid.
                Utility.writeLog(ex.Message, true);
            }
        }

        /// <summary>
        /// Each entry becomes two grid rows: a bold header for the source word, then an indented
        /// row with the translation.
        /// </summary>
        private void addToView(string row, DataGridView view)
        {
            // Expected fields: 0 word, 1 word pronunciation, 2 translation, 3 translation
            // pronunciation, 4 class id, 5 category id, 6 usage id, 7 region id. A row with fewer
            // than eight fields throws IndexOutOfRangeException.
            String[] pcs = row.Split(new char[] { ';' });
            string source = parseSourceFromResult(pcs);
            string translation = parseTransFromResult(pcs);

            addHeaderToView(source, view);
            addRowToView("    " + translation, view);
        }

        /// <summary>
        /// Builds "word (pron) [class] [category] [usage] [region]", with each missing part left as
        /// an empty string between the separating spaces.
        /// </summary>
        private string parseSourceFromResult(String[] pcs)
        {
            string word = pcs[0];
            // An empty pronunciation leaves no parentheses.
            string pronounce = string.IsNullOrEmpty(pcs[1]) ? "" : string.Format("({0})", pcs[1]);
            
            // The label language follows the headword's script: a Cyrillic word takes its labels
            // from the _mn tables, and any other word from the _en tables.
            if (isWordMng(word.Trim()))
            {
                string cls_value = "", cat_value = "", usg_value = "", rgn_value = "";

                // A non-numeric id makes Convert.ToInt32 throw FormatException. An id with no
                // table entry leaves the label empty.
                if (cls_mn.ContainsKey(Convert.ToInt32(pcs[4])))
                {
                    cls_value = Convert.ToInt32(pcs[4]) == 0 ? "" : string.Format("[{0}]", cls_mn[Convert.ToInt32(pcs[4])]);
                }

                if (cat_mn.ContainsKey(Convert.ToInt32(pcs[5])))
                {
                    cat_value = Convert.ToInt32(pcs[5]) == 0 ? "" : string.Format("[{0}]", cat_mn[Convert.ToInt32(pcs[5])]);
                }

                if (usg_mn.ContainsKey(Convert.ToInt32(pcs[6])))
                {
                    usg_value = Convert.ToInt32(pcs[6]) == 0 ? "" : string.Format("[{0}]", usg_mn[Convert.ToInt32(pcs[6])]);
                }

                if (rgn_mn.ContainsKey(Convert.ToInt32(pcs[7])))
                {
                    rgn_value = Convert.ToInt32(pcs[7]) == 0 ? "" : string.Format("[{0}]", rgn_mn[Convert.ToInt32(pcs[7])]);
                }

               return string.Format("{0} {1} {2} {3} {4} {5}", word, pronounce, cls_value, cat_value, usg_value, rgn_value);
            }
            else
            {
                // Example: for the fields book;bʊk;x;;1;0;0;4 the word is not Cyrillic, class 1
                // gives [noun], category 0 and usage 0 have no entries, and region 4 gives
                // [Brit.]. The result is "book (bʊk) [noun]   [Brit.]".
                string cls_value = "", cat_value = "", usg_value = "", rgn_value = "";

                if (cls_en.ContainsKey(Convert.ToInt32(pcs[4])))
                {
                    cls_value = Convert.ToInt32(pcs[4]) == 0 ? "" : string.Format("[{0}]", cls_en[Convert.ToInt32(pcs[4])]);
                }

                if (cat_en.ContainsKey(Convert.ToInt32(pcs[5])))
                {
                    cat_value = Convert.ToInt32(pcs[5]) == 0 ? "" : string.Format("[{0}]", cat_en[Convert.ToInt32(pcs[5])]);
                }

                if (usg_en.ContainsKey(Convert.ToInt32(pcs[6])))
                {
                    usg_value = Convert.ToInt32(pcs[6]) == 0 ? "" : string.Format("[{0}]", usg_en[Convert.ToInt32(pcs[6])]);
                }

                if (rgn_en.ContainsKey(Convert.ToInt32(pcs[7])))
                {
                    rgn_value = Convert.ToInt32(pcs[7]) == 0 ? "" : string.Format("[{0}]", rgn_en[Convert.ToInt32(pcs[7])]);
                }

                return string.Format("{0} {1} {2} {3} {4} {5}", word, pronounce, cls_value, cat_value, usg_value, rgn_value);
            }
        }

        /// <summary>
        /// Returns true only when the whole trimmed word is made of one or more characters from the
        /// Cyrillic block U+0400 to U+04FF or whitespace. An empty string, digits or any Latin
        /// letter give false.
        /// </summary>
        private bool isWordMng(string word)
        {
            // The pattern is compiled again on every call.
            Regex regex = new Regex("^[Ѐ-ӿ\\s]+$");
            return regex.Match(word).Success;
        }

        /// <summary>
        /// Joins the translation with its pronunciation in parentheses. When the pronunciation is
        /// empty, a trailing space remains.
        /// </summary>
        private string parseTransFromResult(String[] pcs)
        {
            string tran = pcs[2];
            string prn = string.IsNullOrEmpty(pcs[3]) ? "" : string.Format("({0})", pcs[3]);
            return string.Format("{0} {1}", tran, prn);
        }

        /// <summary>
        /// Null or empty text is never treated as a separator.
        /// </summary>
        private bool isSeparator(string r)
        {
            if (!string.IsNullOrEmpty(r) && r.StartsWith("----------"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one read-only, non-sortable text column, 200 pixels wide, and only when the grid
        /// has no columns yet.
        /// </summary>
        public void addColumnToView(DataGridView view)
        {
            if (view.Columns.Count == 0)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column.HeaderText = "Үр дүнгүүд";
                column.Name = "col";
                column.ReadOnly = true;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                column.Width = 200;
                view.Columns.Add(column);
            }
        }

        /// <summary>
        /// Takes the row count before adding, then styles the row at that index with green text and
        /// the bold group font. Because the style is set per row, other rows are not affected.
        /// </summary>
        public void addGroupToView(string groupName, DataGridView view)
        {
            int index = view.Rows.Count;
            view.Rows.Add(groupName);
            view.Rows[index].DefaultCellStyle.ForeColor = Color.Green;
            view.Rows[index].DefaultCellStyle.Font = groupFont;
        }

        /// <summary>
        /// Header rows use the bold header font but keep the default text colour.
        /// </summary>
        public void addHeaderToView(string header, DataGridView view)
        {
            int index = view.Rows.Count;
            view.Rows.Add(header);
            view.Rows[index].DefaultCellStyle.Font = headerFont;
        }

        /// <summary>
        /// Adds an unstyled row whose text goes into the single column.
        /// </summary>
        public void addRowToView(string row, DataGridView view)
        {
            view.Rows.Add(row);
        }
    }
}
