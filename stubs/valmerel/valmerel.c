/* Stand-in for valmerel.dll, the maker's native morphology engine, which cannot be had here:
 * aaam(word, type) analyses a word written in CyrillicToLatin's alphabet against a small table of
 * stems and suffixes and answers the entries Morphology.addToView reads, joined by '-':
 *   d.<meaning>:c.<form id>+<class ids>:s.<stem>+<suffix>...:g.<grammar ids>
 * with the ids of Morphology's tables; type 1 (a capital first letter) gives the proper-noun form 4;
 * "" for a word it does not know. Built by the spellchecker's build as libvalmerel.so. */
#include <stdio.h>
#include <string.h>

struct stem { const char *stem; int form; const char *meaning; };
struct suffix { const char *suffix; int class_id; const char *grammar; };

/* Cyrillic written in CyrillicToLatin's alphabet: the comment beside each gives it in Cyrillic. */
static const struct stem stems[] = {
    { "nom", 1, "hevlesen buUu biCsen biCig" }, /* ном: хэвлэсэн буюу бичсэн бичиг */
    { "hel", 1, "hVmVVsiIn harilcaanY heregsel" }, /* хэл: хүмүүсийн харилцааны хэрэгсэл */
    { "saIn", 1, "Canar saItaI, muu biw" }, /* сайн: чанар сайтай, муу биш */
    { "mongol", 1, "mongol Vndesten, mongol ulsad hamaarah" }, /* монгол: монгол үндэстэн, монгол улсад хамаарах */
    { "surguulx", 1, "bolovsrol olgoh gazar" }, /* сургууль: боловсрол олгох газар */
    { "biC", 2, "Vsgeer temdegleh" }, /* бич: үсгээр тэмдэглэх */
    { "yv", 2, "neg gazraas nQgQQ gazar oCih" }, /* яв: нэг газраас нөгөө газар очих */
    { "unw", 2, "biCsen zVIliIg harj oIlgoh" }, /* унш: бичсэн зүйлийг харж ойлгох */
    { "morx", 1, "unaa, tejeever amxtan" }, /* морь: унаа, тэжээвэр амьтан */
};

static const struct suffix suffixes[] = {
    { "Yn", 1, "3044" }, /* ын */
    { "iIn", 1, "3044" }, /* ийн */
    { "nY", 1, "2044+3044" }, /* ны */
    { "niI", 1, "2044+3044" }, /* ний */
    { "Yg", 4, "5044" }, /* ыг */
    { "iIg", 4, "5044" }, /* ийг */
    { "d", 2, "4044" }, /* д */
    { "ad", 2, "4044" }, /* ад */
    { "ed", 2, "4044" }, /* эд */
    { "aas", 5, "" }, /* аас */
    { "ees", 5, "" }, /* ээс */
    { "oos", 5, "" }, /* оос */
    { "taI", 7, "" }, /* тай */
    { "teI", 7, "" }, /* тэй */
    { "aar", 6, "" }, /* аар */
    { "eer", 6, "" }, /* ээр */
    { "uud", 0, "" }, /* ууд */
    { "VVd", 0, "" }, /* үүд */
    { "san", 58, "" }, /* сан */
    { "sen", 58, "" }, /* сэн */
    { "na", 72, "2025" }, /* на */
    { "ne", 72, "2025" }, /* нэ */
    { "j", 28, "1040+2040+3040" }, /* ж */
    { "C", 28, "3040" }, /* ч */
};

#define COUNT(a) (sizeof(a) / sizeof((a)[0]))

static char answer[8192];

/* Splits rest into at most three suffixes of the table; writes their classes, parts and rules. */
static int split(const char *rest, int depth, char *classes, char *parts, char *grammar)
{
    if (*rest == '\0')
        return 1;
    if (depth == 3)
        return 0;
    for (size_t i = 0; i < COUNT(suffixes); i++) {
        size_t n = strlen(suffixes[i].suffix);
        if (strncmp(rest, suffixes[i].suffix, n) != 0)
            continue;
        size_t c = strlen(classes), p = strlen(parts), g = strlen(grammar);
        sprintf(classes + c, "+%d", suffixes[i].class_id);
        sprintf(parts + p, "+%s", suffixes[i].suffix);
        if (*suffixes[i].grammar)
            sprintf(grammar + g, "%s%s", g ? "+" : "", suffixes[i].grammar);
        if (split(rest + n, depth + 1, classes, parts, grammar))
            return 1;
        classes[c] = parts[p] = grammar[g] = '\0';
    }
    return 0;
}

const char *aaam(const char *word, int type)
{
    answer[0] = '\0';
    for (size_t i = 0; word != NULL && i < COUNT(stems); i++) {
        size_t n = strlen(stems[i].stem);
        char classes[64] = "", parts[128] = "", grammar[128] = "", entry[1024];
        if (strncmp(word, stems[i].stem, n) != 0 || !split(word + n, 0, classes, parts, grammar))
            continue;
        snprintf(entry, sizeof entry, "%sd.%s:c.%d%s:s.%s%s:g.%s", answer[0] ? "-" : "",
                 stems[i].meaning, type == 1 ? 4 : stems[i].form, classes, stems[i].stem, parts, grammar);
        if (strlen(answer) + strlen(entry) < sizeof answer)
            strcat(answer, entry);
    }
    return answer;
}
