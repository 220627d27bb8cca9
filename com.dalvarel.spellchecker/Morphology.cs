/*
 * Looks up a word's morphology through a native library and renders the result as grouped rows in
 * a DataGridView. getInstance builds the single Morphology, loads its lookup tables and points the
 * native DLL search path at the install folder before any native call is made. getDescription
 * transliterates the word to Latin, calls getMorphGrammar and splits the returned string into
 * unique entries. It then hands each entry to addToView, which parses its prefixed segments and
 * writes numbered sections of styled rows through the addGroupToView, addHeaderToView and
 * addRowToView helpers. The dictionaries filled in the constructor turn the numeric class, form
 * and grammar ids in the native output into Cyrillic labels and rule texts.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace com.dalvarel.spellchecker
{

    /// <summary>
    /// Single shared instance, reached only through getInstance because the constructor is private;
    /// its lookup tables are read-only after construction.
    /// </summary>
    public class Morphology
    {
        /// <summary>
        /// Native lookup: the word goes out as an ANSI C string and the result comes back as a
        /// pointer to an ANSI string, which getDescription reads with Marshal.PtrToStringAnsi. The
        /// second argument is 1 when the word began with a capital letter, otherwise 0.
        /// </summary>
        [DllImport("valmerel.dll", EntryPoint = "aaam", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern IntPtr getMorphGrammar([MarshalAs(UnmanagedType.LPStr)]string word, int type);
        /// <summary>
        /// Holds the lazily created singleton; stays null until the first getInstance call.
        /// </summary>
        private static Morphology instance;

        /// <summary>
        /// Converts the lowercased word to Latin before the native call, and converts definition
        /// and form segments back to Cyrillic for display.
        /// </summary>
        private readonly CyrillicToLatin cyrlat = new CyrillicToLatin();
        /// <summary>
        /// Matches one uppercase Cyrillic letter in the range А–Я, plus Ү and Ө; it is applied only
        /// to the word's first character.
        /// </summary>
        private readonly Regex regexMonUTFCapital = new Regex("[А-ЯҮӨ]");
        /// <summary>
        /// Maps every class id after the first one in a "c." segment to a label; keys 0 to 86,
        /// several of which share the same text.
        /// </summary>
        private readonly Dictionary<int, string> classes;
        /// <summary>
        /// Maps a full grammar id to its rule text; an id encodes item * 1000 + rule number, so
        /// 2032 is item 2 of rule 32.
        /// </summary>
        private readonly Dictionary<int, string> grammars;
        /// <summary>
        /// Maps a rule number (grammar id % 1000) to a section heading printed above that rule's
        /// texts.
        /// </summary>
        private readonly Dictionary<int, string> majorGrammars;
        /// <summary>
        /// Maps the first class id in a "c." segment, the word form, to its label; keys 1 to 4.
        /// </summary>
        private readonly Dictionary<int, string> wordForms;
        /// <summary>
        /// One bold font shared by every group and header row styled by this instance.
        /// </summary>
        private readonly Font boldFont = new Font("Microsoft Sans Serif", 9.0F, FontStyle.Bold);
        /// <summary>
        /// The dictionaries must be created before fillDicWithData runs, because it adds straight
        /// into them.
        /// </summary>
        private Morphology()
        {
            this.classes = new Dictionary<int, string>();
            this.wordForms = new Dictionary<int, string>();
            this.grammars = new Dictionary<int, string>();
            this.majorGrammars = new Dictionary<int, string>();

            this.fillDicWithData();
        }

        /// <summary>
        /// Fills the four lookup tables. Dictionary.Add throws on a repeated key, so every key
        /// within a table must stay unique or construction, and therefore getInstance, fails.
        /// </summary>
        private void fillDicWithData()
        {
            // Form ids; addToView capitalizes the displayed form when this id is 4.
            this.wordForms.Add(1, "Нэр үг");
            this.wordForms.Add(2, "Үйл үг");
            this.wordForms.Add(3, "Товчилсон үг");
            this.wordForms.Add(4, "Оноосон нэр");

            // Class ids used for the parts after the word form in the "Задаргаа" breakdown.
            this.classes.Add(0, "олон тоо");
            this.classes.Add(1, "харьяалах");
            this.classes.Add(2, "өгөх орших");
            this.classes.Add(3, "өгөх орших (эртний хэлбэр)");
            this.classes.Add(4, "заах");
            this.classes.Add(5, "гарах");
            this.classes.Add(6, "үйлдэх");
            this.classes.Add(7, "хамтрах");
            this.classes.Add(8, "хамтрах (эртний хэлбэр)");
            this.classes.Add(9, "чиглэх");
            this.classes.Add(10, "ерөнхийлөн хамаатуулах");
            this.classes.Add(11, "хамаатуулах утгат бүтээвэр");
            this.classes.Add(12, "хамаатуулах утгат бүтээвэр");
            this.classes.Add(13, "бусдаар үйлдүүлэх");
            this.classes.Add(14, "бусдаар үйлдүүлэх");
            this.classes.Add(15, "бусдаар үйлдүүлэх");
            this.classes.Add(16, "бусдаар үйлдүүлэх");
            this.classes.Add(17, "үйлдэгдэх");
            this.classes.Add(18, "үйлдэлцэх");
            this.classes.Add(19, "үйлдэлдэх");
            this.classes.Add(20, "олноороо үйлдэх");
            this.classes.Add(21, "бүр мөсөн үйлдэх");
            this.classes.Add(22, "эрчимтэй үйлдэх");
            this.classes.Add(23, "түр үйлдэх");
            this.classes.Add(24, "үйлдээтэх байдал");
            this.classes.Add(25, "зэрэгцүүлэн холбох");
            this.classes.Add(26, "урьдчилан холбох");
            this.classes.Add(27, "хам холбох");
            this.classes.Add(28, "үргэлжлэн холбох");
            this.classes.Add(29, "дутагдан холбох");
            this.classes.Add(30, "бэлтгэн холбох");
            this.classes.Add(31, "угтан холбох");
            this.classes.Add(32, "дагалдан холбох");
            this.classes.Add(33, "болзон холбох");
            this.classes.Add(34, "болзон холбох (эртний хэлбэр)");
            this.classes.Add(35, "болзон холбох (эртний хэлбэр)");
            this.classes.Add(36, "далимдан холбох");
            this.classes.Add(37, "далимдан холбох");
            this.classes.Add(38, "дашрамдан холбох");
            this.classes.Add(39, "үгүйсгэн холбох");
            this.classes.Add(40, "магадлах");
            this.classes.Add(41, "зорих");
            this.classes.Add(42, "бичгийн хэлний");
            this.classes.Add(43, "(I биеэр төгсгөх) шийдэн хүсэх");
            this.classes.Add(44, "(I биеэр төгсгөх) даалган захирах");
            this.classes.Add(45, "(I биеэр төгсгөх) бичгийн хэлний");
            this.classes.Add(46, "(I биеэр төгсгөх) бичгийн хэлний");
            this.classes.Add(47, "(II биеэр төгсгөх) зөвлөн захирах");
            this.classes.Add(48, "(II биеэр төгсгөх) шаардан захирах");
            this.classes.Add(49, "(II биеэр төгсгөх) хүндэтгэн захирах");
            this.classes.Add(50, "(II биеэр төгсгөх) сануулан захирах");
            this.classes.Add(51, "(III биеэр төгсгөх) зөвшин хүсэх");
            this.classes.Add(52, "(III биеэр төгсгөх) ерөөн хүсэх");
            this.classes.Add(53, "(III биеэр төгсгөх) мөрөөдөн хүсэх");
            this.classes.Add(54, "бичгийн хэлний");
            this.classes.Add(55, "бичгийн хэлний");
            this.classes.Add(56, "бичгийн хэлний");
            this.classes.Add(57, "бичгийн хэлний");
            this.classes.Add(58, "өнгөрсөн цагаар");
            this.classes.Add(59, "нийлэг хэлбэр");
            this.classes.Add(60, "одоо цагаар");
            this.classes.Add(61, "одоо цагаар");
            this.classes.Add(62, "ирээдүй цагаар");
            this.classes.Add(63, "үйлийг эрхлэгч");
            this.classes.Add(64, "ирээдүй цагаар");
            this.classes.Add(65, "ирээдүй цагаар");
            this.classes.Add(66, "нийлэг хэлбэр");
            this.classes.Add(67, "нийлэг хэлбэр");
            this.classes.Add(68, "нийлэг хэлбэр");
            this.classes.Add(69, "боломжит ирээдүй цагаар");
            this.classes.Add(70, "бичгийн хэлний");
            this.classes.Add(71, "байнга үйлдэх одоо цаг");
            this.classes.Add(72, "одоо, ирээдүй цаг");
            this.classes.Add(73, "бичгийн хэлний");
            this.classes.Add(74, "бичгийн хэлний");
            this.classes.Add(75, "бичгийн хэлний");
            this.classes.Add(76, "мэдэгдээгүй төгссөн");
            this.classes.Add(77, "өнгөрсөн цаг, хураагдсан хэлбэр");
            this.classes.Add(78, "өнгөрсөн цаг, бичгийн хэлний");
            this.classes.Add(79, "бүр мөсөн төгссөн");
            this.classes.Add(80, "өнгөрсөн цаг, бичгийн хэлний");
            this.classes.Add(81, "саяхан төгссөн");
            this.classes.Add(82, "үгүйсгэх бүтээвэр");
            this.classes.Add(83, "үйл үг үүсгэх дагавар бүтээвэр");
            this.classes.Add(84, "сэтгэлийн аяс илтгэх бүтээвэр");
            this.classes.Add(85, "нийлэг хэлбэр");
            this.classes.Add(86, "сануулан захирах");

            // Keys here are bare rule numbers, matched against grammarId % 1000 in addToView.
            this.majorGrammars.Add(21, "Б, В ҮСГИЙГ ЯЛГАЖ БИЧИХ ДҮРЭМ");
            this.majorGrammars.Add(25, "ДАРААЛСАН ГУРВАН ГИЙГҮҮЛЭГЧ");
            this.majorGrammars.Add(28, "ГЭЭГДЭХ ЭГШГИЙН ДҮРЭМ");
            this.majorGrammars.Add(32, "ЗӨӨЛНИЙ ТЭМДЭГ СОЛИГДОХ НЬ");
            this.majorGrammars.Add(33, "ЗӨӨЛНИЙ ТЭМДЭГ ҮЛ СОЛИГДОХ НЬ");
            this.majorGrammars.Add(34, "ТУСГААРЛАГЧ Ъ, Ь");
            this.majorGrammars.Add(38, "УТГАТ ХЭСГИЙГ ЗӨВ БИЧИХ НЬ");
            this.majorGrammars.Add(40, "УТГАТ ХЭСГИЙГ ЗӨВ БИЧИХ НЬ");
            this.majorGrammars.Add(43, "УТГАТ ХЭСГИЙГ ЗӨВ БИЧИХ НЬ");
            this.majorGrammars.Add(44, "ЗАРИМ ТИЙН ЯЛГАЛЫН НӨХЦӨЛИЙГ БИЧИХ НЬ");
            this.majorGrammars.Add(49, "ГАДААД ҮГИЙГ БИЧИХ НЬ");
            this.majorGrammars.Add(50, "СУЛ ҮГ, ДАГАВАР ҮГИЙГ ЗӨВ БИЧИХ НЬ");

            // Keys combine item and rule: 1021 gives rule 21, item 1, so it prints after heading
            // 21 as "21.1. ". Key 43 below has item 0 and prints as "43." with no item number.
            this.grammars.Add(1021, "Б үсгийг ихэвчлэн үгийн эхэнд бичнэ. Үгийн дунд л, м, н, в үсгийн дараа бичнэ. Жишээлбэл: бодлого, толбо, самбар, хэн бэ? явбал гэх мэт.");
            this.grammars.Add(2021, "В үсгийг ихэвчлэн үгийн дунд адагт бичнэ. Үгийн эхэнд хааяа цөөн үгэнд бичнэ. Жишээлбэл:ваадан, вандан, ваар, хавав, харав, хөвөвч гэх мэт. \t");
            this.grammars.Add(2025, "Цаг заах үйл үгийн одоо, ирээдүй цагийн -на, -нэ, -но, -нө нөхцөлийг давхар гийгүүлэгчээр төгссөн үгэнд залгахдаа дараалсан гурван гийгүүлэгчийн дүрмээр бичнэ.Жишээлбэл:манд-на-мандана мөлх-нө-мөлхөнө, урс-на-урсана, орш-но-оршино гэх мэт.");
            this.grammars.Add(3028, "Гийгүүлэгчээр төгссөн үгэнд гийгүүлэгчээр эхэлсэн залгавар залгахдаа өмнө нь эгшиг жийрэглэвэл мөн үгийн эцсийн гийгүүлэгчийн өмнөх эгшиг гээгдэнэ. Жишээлбэл: боловсор-боловсрол, сурагчид-д-сурагчдад, үсэр-х-үсрэх гэх мэт.");
            this.grammars.Add(1032, "Зөөлний тэмдгийн дараа үндсэн эгшиг (а, о, у, и) орвол зөөлний тэмдгийг сольж и болгоно.  Жишээлбэл: боль-болиод, дохь-дохио, захь-захиа, сургууль-сургуулийн, харь-хариу гэх мэт.");
            this.grammars.Add(2032, "Зөөлний тэмдгийн дараа эгшигт гийгүүлэгч (в, г, л, м, н, р) орвол зөөлний тэмдгийг сольж и болгоно. Жишээлбэл: морь-моринд, соль-соливол, ярь-яриг, барь-баримт, сахь-сахилга, тахь-тахина гэх мэт.");
            this.grammars.Add(3032, "Зөөлний тэмдгийн дараа үйлт нэрийн ирээдүй цагийн -х нөхцөл орвол зөөлний тэмдгийг сольж и болгоно. Жишээлбэл: тавь-тавих, ярь-ярих, ань-аних, холь-холих, хумь-хумих гэх мэт.");
            this.grammars.Add(4032, "3аримдаг гийгүүлэгчийг зөөлрүүлсэн зөөлний тэмдгийн дараа дахин заримдаг гийгүүлэгч орвол зөөлний тэмдгийг сольж и болгоно. Жишээлбэл: зохь-зохис,  захь-захидал, сахь-сахиж, боть-ботид гэх мэт.");
            this.grammars.Add(1033, "Зөөлний тэмдгийн дараа туслах эгшиг (я, ё) орвол зөөлний тэмдэг хэвээр байна. Жишээлбэл:барья, сахья, сольё, дохьё гэх мэт.");
            this.grammars.Add(2033, "Эгшигт гийгүүлэгчийг зөөлрүүлсэн зөөлний тэмдгийн дараа заримдаг гийгүүлэгч орвол зөөлний тэмдэг хэвээр байна. Жишээлбэл:барь-барьдаг, барьц, барьзна, амьтан, шуугьж, хальсан гэх мэт.");
            this.grammars.Add(3033, "Хоёр үгнээс бүтсэн үгэнд зөөлний тэмдэг хэвээр байна. Жишээлбэл: Дарьбазар, морьгүй гэх мэт. ");
            this.grammars.Add(1034, "Эр үгэнд я, ё эгшиг өмнөх гийгүүлэгчээсээ саланги дуудагдахаар орвол өмнө нь хатуугийн тэмдгээр тусгаарлаж бичнэ. Жишээлбэл: авъя, олъё, угтъя гэх мэт.");
            this.grammars.Add(2034, "Эм үгэнд е эгшиг өмнөх гийгүүлэгчээсээ саланги дуудагдахаар орвол өмнө нь зөөлний тэмдгээр тусгаарлаж бичнэ. Жишээлбэл: өгье, үзье, тэнцье гэх мэт.");
            this.grammars.Add(3034, "Я, е, ё, ю үсгүүд эгшиг ба зөөлний тэмдгийн дараа залгаж ороход өмнө нь хатуу, зөөлний тэмдэг (ъ, ь) бичихгүй. Жишээлбэл: саная, хичээе, олгоё, байя, хөгжөөе, барья, орхиё, цохьё гэх мэт.");
            this.grammars.Add(1038, "Эгшигт гийгүүлэгчээр төгссөн үгэнд -л дагаврыг залгахдаа зохих балархай эгшгийн ард нь бичнэ. Жишээлбэл: таг-ла, тавла, бөглө, нэрлэ, ажилла, төлөвлө, амла, тугалла, сумла гэх мэт.");
            this.grammars.Add(2038, "Заримдаг гийгүүлэгчээр төгссөн үгэнд -л дагаврыг залгахдаа зохих балархай эгшгийг өмнө нь бичнэ. Жишээлбэл: дансал, хагасал, борцол, бутал гэх мэт.\nГажилт: Хэрэв -л дагаврыг залгахад заримдаг гийгүүлэгчийн өмнөх балархай эгшиг гээгдэхээр байвал -л дагаврын шаардагдах эгшгийг ард нь бичнэ. Жишээлбэл: үндэс-үндэслэ, хавтас-хавтасла, идэш-идэшлэ, холтос-холтосло гэх мэт.");
            this.grammars.Add(3038, "Зөөлний тэмдгээр төгссөн үгэнд -л дагавар залгахдаа зөөлний тэмдгийг и болгоод -л дагаврыг шууд залгана. Жишээлбэл: цохь-цохил, барь-барил, хань-ханил гэх мэт.");
            this.grammars.Add(1040, "Эгшгээр төгссөн үгийн хойно -ж нөхцөлийг бичнэ. Жишээлбэл: хурааж, гүйцээж, манаж харайж, орхиж гэх мэт.");
            this.grammars.Add(2040, "Заримдаг гийгүүлэгчээр төгссөн үгэнд зөвхөн -ж бичнэ. Жишээлбэл: бодож, хатаж, буцаж, оршиж, дасаж, бялхаж, гацаж, засаж, дуусаж, нисэж гэх мэт.");
            this.grammars.Add(3040, "Эгшигт гийгүүлэгчээр төгссөн үгэнд ихэвчлэн -ж бичих боловч хааяа ч бичих удаа бий.\nа) л, м-ийн дараа -ж бичнэ. Жишээлбэл:олж, хамж, нийлж, нэмж гэх мэт.\nб) в, г-гийн дараа бараг төлөв -ж бичнэ. Зөвхөн авч, өгч хоёрт -ч бичнэ. Жишээлбэл: хавж, хөвж, сэвж, эгж, бүгж гэх мэт.\nв)Урт буюу хос эгшигтэй ганц үетэй бас хоёроос дээш үетэй р-ээр төгссөн үйл үгэнд цөм -ч бичнэ. Жишээлбэл; таарч, тойрч, хөөрч гэх мэт.\nг) Богино эгшигтэй ганц үетэй р-ээр төгссөн үйл үгэнд их төлөв -ж бичнэ. Жишээлбэл: харж, орж, тарьж гэх мэт.\nГажилт: хүрч, гарч, сурч гэх зэрэг цөөн үг байна.Энэ нь цаг заах үйл үгийн өнгөрөн үргэлжилсэн цагийн -жээ, -чээ нөхцөлийг бичихэд нэгэн адил хамаарагдана. Жишээлбэл: хөржээ, хөөрчээ, дусжээ, дуусжээ, оножээ, авчээ гэх мэт.");
            this.grammars.Add(43, "Хамаатуулах -х дагаврыг эр, эм   ямар   ч   үгэнд  зөөлний тэмдэг буюу и үсэггүй бичнэ. Жишээлбэл: дараах, хойнох, доторх, гаднах, эндэх, манайх, манайхан,  танай, дундах гэх мэт.\nХааяа энэ дагавар өгөх оршихын тийн ялгалын нөхцөл зэрэгтэй нийлж тусгай үг мэт болсон байх учир бичгийн хэлний уламжлалыг дагаж дахь, дахин гэж тусгай бичнэ.");
            this.grammars.Add(2044, "Тогтворгүй н-тэй үгийг тийн ялгалаар хувилгахдаа н үсгийг гаргаж бичнэ. Энэхүү тогтворгүй н үсэг ихэвчлэн харьяалах, өгөх орших, гарах гурван тийн ялгалд нэгэн адил гарна. Жишээлбэл: модны, модонд, модноос, морины, моринд, мориноос, унины, унинд, унинаас гэх мэт.\nГэтэл номны сан гэдэггүй учир номонд гэж бичихгүй номд, асуултны амжилтны гэдэггүй учир асуултад, амжилтад гэж бичнэ.");
            this.grammars.Add(3044, "Харьяалахын тийн ялгалын -ы, -ий нөхцөлийг тогтвортой ба тогтворгүй н үсгээр төгссөн үгэнд эгшиг зохицох ёсоор залгана.  Жишээлбэл: модны, түмний,  усны гэх мэт.\nХарьяалахын тийн ялгалын -н нөхцөлийг хос эгшиг ба урт ий эгшгээр төгссөн үгэнд залгана. Жишээлбэл: толгойн, дэлхийн гэх мэт.");
            this.grammars.Add(4044, "Өгөх оршихын тийн ялгалын нөхцөл -д,-т нөхцөлийг г ба өмнөө эгшигтэй с гийгүүлэгчээр төгссөн тогтворгүй -н гүй үгэнд залгана. Жишээлбэл: худагт, Нацагт, нутагт, хэлтэст гэх мэт.\nБас р, в гийгүүлэгчээр төгссөн зарим үгэнд уламжлал баримтлан бичнэ. Жишээлбэл: гарт, Дэндэвт гэх мэт. -д нөхцөлийг дээрхээс бусад үсгээр төгссөн үгэнд бичнэ. Жишээлбэл: ахад, шилд, сард, хүн бүрд гэх мэт.");
            this.grammars.Add(5044, "Заахын тийн ялгалын -г нөхцөлийг урт, хос эгшиг, хэлний угийн н үсгээр төгссөн үгэнд залгана. Жишээлбэл: дүнг, шороог, тахиаг, гахайг, Галсанг гэх мэт.\nБиеийн хамаатуулах минь, чинь, нь-ийн өмнөх заахын тийн ялгалын -ыг, -ийг, харьяалахын тийн ялгалын -ын, ийн, нөхцөлийн г, н үсэг, сонстохгүй боловч энэхүү н, г үсгийг гээхгүй бичнэ. Жишээлбэл: ахыг нь, гарыг минь, үзгийг чинь, гарын нь гэх мэт (ахы нь, гары минь, үзгий чинь, гары нь гэж бичвэл буруу).");

            this.grammars.Add(9049, "Оросын у үсгийг монголын ү үсгийн адил эм эгшиг гэж үзэж залгавар залгана. Жишээлбэл: клубээс, группийн гэх мэт.");

            this.grammars.Add(1050, "Асуух сул үг бэ, вэ заримдаа урт эгшигтэй, заримдаа эгшиггүй хэлэгдэх боловч вээ, в хоёр хэлбэрийг хэрэглэхгүй, дандаа бэ, вэ гэж богино эгшигтэй бичнэ. Жишээлбэл: Таны нас хэд вэ? Та хэзээ буцах вэ? Хэн хэлэх вэ?\nВ, л, м, н үсгээр төгссөн үгэнд бэ бичнэ. Жишээлбэл: Яасан их ов бэ? Ямар өргөн гол бэ? Аль аймгийн ямар сум бэ? Өнөөдөр хэдэн бэ? гэх мэт.\nҮүнээс бусад эгшигт гийгүүлэгчээр төгссөн үгэнд вэ бичнэ. Жишээлбэл: Ямар газар вэ? Xэний хонь вэ? Хэн хэлэх вэ? Одоо яах вэ? (яахав гэж бичиж болохгүй) гэх мэт.");
            this.grammars.Add(2050, "Асуух сул үг юу, юү хоёрыг урт ба хос эгшгээр төгссөн үгэнд эгшиг зохицох дүрмээр бичнэ. Жишээлбэл: Адуу юу, тэмээ юү? Малгай юу? бээлий юү гэх мэт. \nҮүнээс бусад богино эгшиг гийгүүлэгчээр төгссөн үгэнд уу, үү бичнэ. Жишээлбэл: хана уу, унь уу, тэрэг үү, чар-га уу гэх мэт.");

            this.grammars.Add(9050, "Тэрчлэн мэтчилэн энэчлэн, сэтгэлчлэн зэрэг чилэн залгаврыг балархай эгшгийн дүрэм, эгшиг зохицох ёсоор уг үгтэй нь хамт бичнэ. Жишээлбэл: түүнчлэн, явдагчлан, явсанчлан гэх мэт.");
        }

        /// <summary>
        /// Creates the instance on first use and, once only, sets the DLL search directory. That
        /// directory must be in place before getMorphGrammar is first called, because P/Invoke
        /// loads its library on that first call.
        /// </summary>
        public static Morphology getInstance()
        {
            if (instance == null)
            {
                instance = new Morphology();
                // The base folder comes from the registry, and 64-bit processes add the "x64"
                // subfolder, so the DLL whose bitness matches the process gets loaded.
                string mainPath = Utility.getMainPathFromRegister();
                if (Utility.is64BitProcess())
                {
                    mainPath += "\\x64";
                }
                SetDllDirectory(mainPath);
            }
            return instance;
        }

        /// <summary>
        /// Fills view with the morphology of word: it clears the grid, queries the native library
        /// and adds one numbered section per accepted result, or a single no-result row when none
        /// is accepted.
        /// </summary>
        public void getDescription(String word, DataGridView view)
        {
            bool found = false;
            // Cleared first, so each call replaces the previous word's output rather than adding
            // to it.
            view.Rows.Clear();
            try
            {

                // Capitalization has to be checked on the original word, before ToLower below
                // erases it.
                var type = 0;
                if (checkWordStartsWithCapital(word))
                    type = 1;

                // Lowercased and trimmed before transliteration; a word that is only whitespace
                // ends up empty and skips the native call.
                word = cyrlat.cyrillicToLatin(word.ToLower().Trim());
                if (word != "")
                {
                    var results = Marshal.PtrToStringAnsi(getMorphGrammar(word, type));
                    if (results != "")
                    {
                        // Entries are separated by '-'; empty pieces and repeats are dropped while
                        // keeping first-seen order, so "a-b-a-" yields a then b.
                        var res = results.Split('-');
                        var tmpRes = new ArrayList();
                        // The column is added only here, when results are present; it is created
                        // at most once per grid.
                        addColumnToView(view);
                        foreach (var grm in res)
                        {
                            if (grm != "" && !tmpRes.Contains(grm))
                                tmpRes.Add(grm);
                        }
                        // Section numbers start at 1 and advance only for entries addToView
                        // accepts, so the numbering stays gapless even when entries are skipped.
                        var rowCount = 1;
                        foreach (var val in tmpRes)
                        {
                            var sVal = val.ToString();

                            if (addToView(sVal, rowCount, view))
                            {
                                found = true;
                                rowCount++;
                            }
                        }
                    }
                }
                // Reached both when the word was empty and when no entry was accepted.
                if (!found)
                {
                    addRowToView("Үр дүн олдсонгүй", view);
                }
            }
            catch (WebException we)
            {
                // Only WebException is caught and logged. Other exceptions, such as
                // FormatException from int.Parse in addToView, reach the caller.
                Utility.writeLog("error in morph: " + word + "\n" + we.Message, false);
            }
        }

        /// <summary>
        /// Parses one result entry and, if it carries enough data, appends a section numbered i. It
        /// returns false without touching the grid when the entry is rejected. Segments are
        /// separated by ':' and tagged "d." (definition), "c." (class ids), "s." (form parts) or
        /// "g." (grammar ids); a later segment with the same tag overwrites an earlier one.
        /// </summary>
        private bool addToView(String row, int i, DataGridView view)
        {
            var found = true;
            var lineData = row.Split(':');
            var def = "";
            var cl = "";
            var form = "";
            var grm = "";
                var iForm = 0;
                foreach (var d in lineData)
                {
                    if (d != "")
                    {
                        // Definition text, converted back to Cyrillic.
                        if (d.StartsWith("d."))
                        {
                            def = d.Substring(2);
                            def = cyrlat.latinToCyrillic(def);
                        }
                        else if (d.StartsWith("c."))
                        {
                            // Class ids joined by '+'. For "c.1+5+7", the first id 1 becomes iForm
                            // and selects the wordForms label, then " + " and the classes labels
                            // for 5 and 7 are appended. Unknown ids are skipped, and an unknown
                            // first id leaves the label empty.
                            cl = d.Substring(2);
                            var classIds = cl.Split('+');
                            // This also clears form, so an "s." segment only survives if it comes
                            // after the "c." segment in the entry.
                            form = "";
                            var firstPart = true;
                            foreach (var classId in classIds)
                            {
                                if (classId != "")
                                {
                                    // int.Parse throws FormatException on a non-numeric id.
                                    var iClass = int.Parse(classId);
                                    if (!firstPart)
                                    {
                                        if (classes.ContainsKey(iClass))
                                            cl += " + " + classes[iClass];
                                    }
                                    else
                                    {
                                        cl = "";
                                        iForm = iClass;
                                        if (wordForms.ContainsKey(iClass))
                                            cl = wordForms[iClass];
                                    }
                                    firstPart = false;
                                }
                            }
                        }
                        else if (d.StartsWith("s."))
                        {
                            // Form parts joined by '+'; each non-empty part is converted to
                            // Cyrillic, and the parts are rejoined with " + ", so "s.a+b" shows as
                            // two parts with a plus between them.
                            form = d.Substring(2);
                            var forms = form.Split('+');
                            form = "";
                            var firstPart = true;
                            foreach (var forA in forms)
                            {
                                if (forA != "")
                                {
                                    if (!firstPart) form += " + ";
                                    form += cyrlat.latinToCyrillic(forA);
                                    firstPart = false;
                                }
                            }
                        }
                        else if (d.StartsWith("g."))
                        {
                            // Grammar ids are kept raw here and decoded only when the section is
                            // written.
                            grm = d.Substring(2);
                        }
                    }
                }
                // An entry is rejected when it has no definition, class or grammar and its form
                // has a single part only. For example, "s.abc" alone is rejected, while "s.ab+c"
                // is shown.
                if (def == "" && cl == "" && !form.Contains("+") && grm == "")
                {
                    found = false;
                }
                else
                {
                    // A blank group row goes above the first section only.
                    if (i == 1)
                        addGroupToView("", view);
                    // When iForm is 4, the form's first letter is uppercased for display.
                    if (iForm == 4)
                        form = form[0].ToString().ToUpper() + form.Substring(1);
                    // Section header, for example "§2. " followed by the form.
                    addGroupToView("§" + i.ToString() + ". " + form, view);
                    if (def != "")
                    {
                        addHeaderToView("Утга:", view);
                        addRowToView(def, view);
                    }
                    if (grm != "")
                    {
                        addHeaderToView("Холбогдох дүрмүүд:", view);
                        // For each id, a rule heading is written when its rule number has one. The
                        // heading is repeated for every id sharing that rule, so "1032+2032"
                        // prints heading 32 twice.
                        var grammarIds = grm.Split('+');
                        var text = "";
                        foreach (var g in grammarIds)
                        {
                            if (g != "")
                            {
                                var grammarId = int.Parse(g);
                                // Example: 3044 gives rule 44 and item 3, and prints as "44.3. "
                                // followed by the rule text.
                                var rule = grammarId % 1000;
                                var item = grammarId / 1000;
                                if (majorGrammars.ContainsKey(rule))
                                {
                                    text = majorGrammars[rule];
                                    addRowToView(text, view);
                                }
                                if (grammars.ContainsKey(grammarId))
                                {
                                    text = rule.ToString();
                                    text += ".";
                                    // When the rule number is 700 the "700." prefix is dropped,
                                    // leaving only the item number, if any.
                                    if (text == "700.")
                                    {
                                        text = "";
                                    }
                                    // With item 0, as for id 43, no item number or trailing space
                                    // is added.
                                    if (item != 0) text = text + item.ToString() + ". ";
                                    text += grammars[grammarId];
                                    addRowToView(text, view);
                                }
                            }
                        }
                    }
                    // The class breakdown is written last, after the definition and the grammar
                    // rules.
                    if (cl != "")
                    {
                        addHeaderToView("Задаргаа:", view);
                        addRowToView(cl, view);
                    }
                }
            return found;
        }

        /// <summary>
        /// True when the first character is an uppercase letter matched by regexMonUTFCapital;
        /// false for null or empty input.
        /// </summary>
        private bool checkWordStartsWithCapital(string word)
        {
            if (String.IsNullOrEmpty(word))
                return false;

            return regexMonUTFCapital.Match(word[0].ToString()).Success;
        }

        /// <summary>
        /// Adds the single read-only, unsortable result column, but only when the grid has no
        /// columns yet, so repeated calls don't stack columns.
        /// </summary>
        public void addColumnToView(DataGridView view)
        {
            if (view.Columns.Count == 0)
            {
                var col = new DataGridViewTextBoxColumn
                {
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
                    HeaderText = "Үр дүнгүүд",
                    Name = "col",
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Width = 200
                };
                view.Columns.Add(col);
            }
        }

        /// <summary>
        /// Appends a green, bold row used for section headers; the row count read before Add serves
        /// as the new row's index for styling.
        /// </summary>
        public void addGroupToView(string groupName, DataGridView view)
        {
            int i = view.Rows.Count;
            view.Rows.Add(new object[] { groupName });
            view.Rows[i].DefaultCellStyle.ForeColor = Color.Green;
            view.Rows[i].DefaultCellStyle.Font = boldFont;
        }

        /// <summary>
        /// Appends a bold row, styled through the same count-before-Add index.
        /// </summary>
        public void addHeaderToView(string header, DataGridView view)
        {
            int i = view.Rows.Count;
            view.Rows.Add(new object[] { header });
            view.Rows[i].DefaultCellStyle.Font = boldFont;
        }

        /// <summary>
        /// Plain unstyled row in the single result column.
        /// </summary>
        public void addRowToView(string row, DataGridView view)
        {
            view.Rows.Add(new object[] { row });
        }

        /// <summary>
        /// Win32 call that adds a folder to the DLL search path used by later library loads;
        /// getInstance uses it so getMorphGrammar's library is found.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Boolean SetDllDirectory(String lpPathName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern IntPtr GetModuleHandle(String lpModuleName);
    }
}
