/*
 * Stands in for Windows SetupAPI (setupapi.dll) on Linux: the INF reading calls that
 * src/SetUpApiFunctions.cs declares and ConfigParser makes, with the same marshalling
 * (UTF-8 strings, a UTF-16 buffer for SetupEnumInfSections, 4-byte BOOL results).
 * The build compiles it to setupapi.dll.so beside the assemblies that use the library.
 * All state lives in the handle that SetupOpenInfFile returns and in the INFCONTEXT.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef int BOOL;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)

typedef struct
{
    void *Inf;
    void *CurrentInf;
    unsigned int Section;
    unsigned int Line;
} INFCONTEXT;

typedef struct
{
    char *key;
    char **fields;
    int count;
} InfLine;

typedef struct
{
    char *name;
    InfLine *lines;
    int count;
} InfSection;

typedef struct
{
    InfSection *sections;
    int count;
} Inf;

/* Trims the text from s to e, removes its double quotes and turns "" inside quotes into one quote. */
static char *unquote(const char *s, const char *e)
{
    while (s < e && isspace((unsigned char)*s))
        s++;
    while (e > s && isspace((unsigned char)e[-1]))
        e--;
    char *out = malloc(e - s + 1), *o = out;
    int quoted = 0;
    for (; s < e; s++)
    {
        if (*s != '"')
            *o++ = *s;
        else if (quoted && s + 1 < e && s[1] == '"')
            *o++ = '"', s++;
        else
            quoted = !quoted;
    }
    *o = 0;
    return out;
}

/* Adds "key = field, field" or "field, field" to the section, dropping a comment after ';'. */
static void add_line(InfSection *section, char *text)
{
    char *eq = NULL, *p, *start;
    int quoted = 0;
    for (p = text; *p; p++)
    {
        if (*p == '"')
            quoted = !quoted;
        else if (!quoted && *p == ';')
        {
            *p = 0;
            break;
        }
        else if (!quoted && *p == '=' && !eq)
            eq = p;
    }
    for (p = text; isspace((unsigned char)*p); p++)
        ;
    if (!*p)
        return;

    section->lines = realloc(section->lines, (section->count + 1) * sizeof(InfLine));
    InfLine *line = &section->lines[section->count++];
    line->key = eq ? unquote(text, eq) : strdup("");
    line->fields = NULL;
    line->count = 0;
    quoted = 0;
    for (start = p = eq ? eq + 1 : text;; p++)
    {
        if (*p == '"')
            quoted = !quoted;
        else if (!*p || (*p == ',' && !quoted))
        {
            line->fields = realloc(line->fields, (line->count + 1) * sizeof(char *));
            line->fields[line->count++] = unquote(start, p);
            if (!*p)
                break;
            start = p + 1;
        }
    }
}

void SetupCloseInfFile(void *InfHandle)
{
    Inf *inf = InfHandle;
    if (!inf || InfHandle == INVALID_HANDLE_VALUE)
        return;
    for (int s = 0; s < inf->count; s++)
    {
        for (int l = 0; l < inf->sections[s].count; l++)
        {
            for (int f = 0; f < inf->sections[s].lines[l].count; f++)
                free(inf->sections[s].lines[l].fields[f]);
            free(inf->sections[s].lines[l].fields);
            free(inf->sections[s].lines[l].key);
        }
        free(inf->sections[s].lines);
        free(inf->sections[s].name);
    }
    free(inf->sections);
    free(inf);
}

void *SetupOpenInfFile(const char *FileName, const char *InfClass, int InfStyle, unsigned int *ErrorLine)
{
    *ErrorLine = 0;
    FILE *file = FileName ? fopen(FileName, "rb") : NULL;
    if (!file)
        return INVALID_HANDLE_VALUE;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    char *text = malloc(size + 1);
    rewind(file);
    size_t read = size < 0 ? 0 : fread(text, 1, size, file);
    fclose(file);
    if (size < 0 || read != (size_t)size)
    {
        free(text);
        return INVALID_HANDLE_VALUE;
    }
    text[size] = 0;

    Inf *inf = calloc(1, sizeof(Inf));
    InfSection *current = NULL;
    char *next = strncmp(text, "\xEF\xBB\xBF", 3) == 0 ? text + 3 : text;
    for (unsigned int number = 1; next; number++)
    {
        char *line = next;
        next = strchr(line, '\n');
        if (next)
            *next++ = 0;
        line[strcspn(line, "\r")] = 0;
        while (isspace((unsigned char)*line))
            line++;

        if (*line == '[')
        {
            char *close = strchr(line, ']');
            if (!close)
            {
                *ErrorLine = number;
                SetupCloseInfFile(inf);
                free(text);
                return INVALID_HANDLE_VALUE;
            }
            char *name = unquote(line + 1, close);
            current = NULL;
            for (int s = 0; s < inf->count && !current; s++)
                if (strcasecmp(inf->sections[s].name, name) == 0)
                    current = &inf->sections[s];
            if (current)
                free(name);
            else
            {
                inf->sections = realloc(inf->sections, (inf->count + 1) * sizeof(InfSection));
                current = &inf->sections[inf->count++];
                current->name = name;
                current->lines = NULL;
                current->count = 0;
            }
        }
        else if (current)
            add_line(current, line);
    }
    free(text);
    return inf;
}

/* Gives text with its NUL through the buffer; missing or empty text is FALSE with size 0. */
static BOOL give_text(const char *text, char *ReturnBuffer, int ReturnBufferSize, int *RequiredSize)
{
    int needed = text && *text ? (int)strlen(text) + 1 : 0;
    if (RequiredSize)
        *RequiredSize = needed;
    if (!needed)
        return FALSE;
    if (!ReturnBuffer)
        return TRUE;
    if (ReturnBufferSize < needed)
        return FALSE;
    memcpy(ReturnBuffer, text, needed);
    return TRUE;
}

/* Writes the UTF-8 text as UTF-16 when out is given; returns the number of UTF-16 units. */
static int to_utf16(const char *text, uint16_t *out)
{
    const unsigned char *p = (const unsigned char *)text;
    int units = 0;
    while (*p)
    {
        unsigned int c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000)
        {
            if (out)
            {
                out[units] = 0xD800 + ((c - 0x10000) >> 10);
                out[units + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF);
            }
            units += 2;
        }
        else
        {
            if (out)
                out[units] = c;
            units++;
        }
    }
    return units;
}

BOOL SetupEnumInfSections(void *InfHandle, unsigned int EnumerationIndex, uint16_t *ReturnBuffer, int ReturnBufferSize, int *RequiredSize)
{
    Inf *inf = InfHandle;
    if (RequiredSize)
        *RequiredSize = 0;
    if (!inf || InfHandle == INVALID_HANDLE_VALUE || EnumerationIndex >= (unsigned int)inf->count)
        return FALSE;
    const char *name = inf->sections[EnumerationIndex].name;
    int needed = to_utf16(name, NULL) + 1;
    if (RequiredSize)
        *RequiredSize = needed;
    if (!ReturnBuffer)
        return TRUE;
    if (ReturnBufferSize < needed)
        return FALSE;
    to_utf16(name, ReturnBuffer);
    ReturnBuffer[needed - 1] = 0;
    return TRUE;
}

BOOL SetupFindFirstLine(void *InfHandle, const char *Section, const char *Key, INFCONTEXT *Context)
{
    Inf *inf = InfHandle;
    if (!inf || InfHandle == INVALID_HANDLE_VALUE || !Section)
        return FALSE;
    for (int s = 0; s < inf->count; s++)
    {
        if (strcasecmp(inf->sections[s].name, Section) != 0)
            continue;
        for (int l = 0; l < inf->sections[s].count; l++)
        {
            if (!Key || strcasecmp(inf->sections[s].lines[l].key, Key) == 0)
            {
                Context->Inf = Context->CurrentInf = inf;
                Context->Section = s;
                Context->Line = l;
                return TRUE;
            }
        }
        return FALSE;
    }
    return FALSE;
}

BOOL SetupFindNextLine(INFCONTEXT *ContextIn, INFCONTEXT *ContextOut)
{
    INFCONTEXT context = *ContextIn;
    Inf *inf = context.Inf;
    if (!inf || context.Section >= (unsigned int)inf->count || context.Line + 1 >= (unsigned int)inf->sections[context.Section].count)
        return FALSE;
    context.Line++;
    *ContextOut = context;
    return TRUE;
}

static InfLine *line_at(INFCONTEXT *Context)
{
    Inf *inf = Context ? Context->Inf : NULL;
    if (!inf || Context->Section >= (unsigned int)inf->count || Context->Line >= (unsigned int)inf->sections[Context->Section].count)
        return NULL;
    return &inf->sections[Context->Section].lines[Context->Line];
}

BOOL SetupGetStringField(INFCONTEXT *Context, int FieldIndex, char *ReturnBuffer, int ReturnBufferSize, int *RequiredSize)
{
    InfLine *line = line_at(Context);
    const char *text = NULL;
    if (line && FieldIndex == 0)
        text = line->key;
    else if (line && FieldIndex > 0 && FieldIndex <= line->count)
        text = line->fields[FieldIndex - 1];
    return give_text(text, ReturnBuffer, ReturnBufferSize, RequiredSize);
}

BOOL SetupGetLineText(INFCONTEXT *Context, void *InfHandle, const char *Section, const char *Key, char *ReturnBuffer, int ReturnBufferSize, int *RequiredSize)
{
    InfLine *line = line_at(Context);
    if (!line)
        return give_text(NULL, ReturnBuffer, ReturnBufferSize, RequiredSize);
    size_t length = 0;
    for (int f = 0; f < line->count; f++)
        length += strlen(line->fields[f]) + 1;
    char *text = calloc(length + 1, 1);
    for (int f = 0; f < line->count; f++)
    {
        if (f > 0)
            strcat(text, ",");
        strcat(text, line->fields[f]);
    }
    BOOL result = give_text(text, ReturnBuffer, ReturnBufferSize, RequiredSize);
    free(text);
    return result;
}
