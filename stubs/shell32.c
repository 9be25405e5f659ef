/* Stands in for Windows' shell32.dll: SHGetDesktopFolder and the IShellFolder and IEnumIDList
   objects behind it, over a real directory. The desktop is the directory that WINSHELL_DESKTOP
   names, $HOME/Desktop when it is unset. Each SHITEMID holds one entry name. An entry whose name
   begins with "::{" is a virtual item, as in the Windows shell: its parsing name is that name and
   it is no file-system item; any other item's parsing name is its full path. */
#define _GNU_SOURCE
#include <dirent.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define S_OK 0
#define S_FALSE 1
#define E_FAIL ((int)0x80004005)
#define SHCONTF_FOLDERS 0x20u
#define SHCONTF_NONFOLDERS 0x40u
#define SFGAO_FOLDER 0x20000000u
#define SFGAO_FILESYSTEM 0x40000000u
#define SFGAO_HASSUBFOLDER 0x80000000u

void *CoTaskMemAlloc(size_t cb);

typedef struct { unsigned short cb; char abID[]; } SHITEMID;
typedef struct { unsigned uType; union { unsigned short *pOleStr; unsigned uOffset; char cStr[260]; }; } STRRET;

typedef struct { void **vtbl; unsigned refs; char *path; } Folder;
typedef struct { void **vtbl; unsigned refs; char **names; unsigned count, next; } EnumIDList;

static void *FolderVtbl[13], *EnumVtbl[7];

static Folder *NewFolder(char *path)
{
    Folder *folder = calloc(1, sizeof *folder);
    folder->vtbl = FolderVtbl;
    folder->refs = 1;
    folder->path = path;
    return folder;
}

static char *Join(const char *dir, const SHITEMID *pidl)
{
    char *path;
    asprintf(&path, "%s/%s", dir, pidl->abID);
    return path;
}

static int IsVirtual(const char *name)
{
    return strncmp(name, "::{", 3) == 0;
}

/* Counts the entries of a directory that grfFlags asks for, adding their names to e where it is
   given; -1 when the directory cannot be read. */
static int List(const char *path, unsigned grfFlags, EnumIDList *e)
{
    DIR *dir = opendir(path);
    struct dirent *entry;
    struct stat st;
    int count = 0;
    if (dir == NULL)
        return -1;
    while ((entry = readdir(dir)) != NULL)
    {
        if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0 ||
                fstatat(dirfd(dir), entry->d_name, &st, 0) != 0 ||
                !(grfFlags & (S_ISDIR(st.st_mode) ? SHCONTF_FOLDERS : SHCONTF_NONFOLDERS)))
            continue;
        count++;
        if (e != NULL)
        {
            e->names = realloc(e->names, (e->count + 1) * sizeof *e->names);
            e->names[e->count++] = strdup(entry->d_name);
        }
    }
    closedir(dir);
    return count;
}

static unsigned AddRef(Folder *self)
{
    return ++self->refs;
}

static unsigned FolderRelease(Folder *self)
{
    unsigned refs = --self->refs;
    if (refs == 0)
    {
        free(self->path);
        free(self);
    }
    return refs;
}

static int EnumObjects(Folder *self, void *hwnd, unsigned grfFlags, EnumIDList **ppenumIDList)
{
    EnumIDList *e = calloc(1, sizeof *e);
    e->vtbl = EnumVtbl;
    e->refs = 1;
    *ppenumIDList = NULL;
    if (List(self->path, grfFlags, e) < 0)
    {
        free(e);
        return E_FAIL;
    }
    *ppenumIDList = e;
    return S_OK;
}

static int BindToObject(Folder *self, const SHITEMID *pidl, void *pbc, const void *riid, Folder **ppv)
{
    *ppv = NewFolder(Join(self->path, pidl));
    return S_OK;
}

static int GetAttributesOf(Folder *self, unsigned cidl, const SHITEMID **apidl, unsigned *rgfInOut)
{
    for (unsigned i = 0; i < cidl; i++)
    {
        char *path = Join(self->path, apidl[i]);
        struct stat st;
        unsigned attributes = IsVirtual(apidl[i]->abID) ? 0 : SFGAO_FILESYSTEM;
        if (stat(path, &st) == 0 && S_ISDIR(st.st_mode))
            attributes |= SFGAO_FOLDER | (List(path, SHCONTF_FOLDERS, NULL) > 0 ? SFGAO_HASSUBFOLDER : 0);
        *rgfInOut &= attributes;
        free(path);
    }
    return S_OK;
}

/* Every name given is the parsing name, as UTF-16 from the task allocator */
static int GetDisplayNameOf(Folder *self, const SHITEMID *pidl, unsigned uFlags, STRRET *pName)
{
    char *name = IsVirtual(pidl->abID) ? strdup(pidl->abID) : Join(self->path, pidl);
    const unsigned char *s = (const unsigned char *)name;
    unsigned short *o = CoTaskMemAlloc(2 * strlen(name) + 2);
    pName->uType = 0; /* STRRET_WSTR */
    pName->pOleStr = o;
    while (*s)
    {
        unsigned c = *s++, n = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (n)
            c &= 0x3F >> n;
        while (n-- && *s)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            *o++ = 0xD800 | c >> 10;
            c = 0xDC00 | (c & 0x3FF);
        }
        *o++ = c;
    }
    *o = 0;
    free(name);
    return S_OK;
}

static unsigned EnumRelease(EnumIDList *self)
{
    unsigned refs = --self->refs;
    if (refs == 0)
    {
        for (unsigned i = 0; i < self->count; i++)
            free(self->names[i]);
        free(self->names);
        free(self);
    }
    return refs;
}

static int Next(EnumIDList *self, unsigned celt, SHITEMID **rgelt, unsigned *pceltFetched)
{
    unsigned fetched = 0;
    for (; fetched < celt && self->next < self->count; fetched++)
    {
        const char *name = self->names[self->next++];
        unsigned short cb = sizeof(SHITEMID) + strlen(name) + 1;
        SHITEMID *id = CoTaskMemAlloc(cb + sizeof(SHITEMID));
        id->cb = cb;
        strcpy(id->abID, name);
        /* The list ends with a zero cb */
        memset((char *)id + cb, 0, sizeof(SHITEMID));
        rgelt[fetched] = id;
    }
    if (pceltFetched != NULL)
        *pceltFetched = fetched;
    return fetched == celt ? S_OK : S_FALSE;
}

static int Reset(EnumIDList *self)
{
    self->next = 0;
    return S_OK;
}

static void *FolderVtbl[13] = { NULL, AddRef, FolderRelease, NULL, EnumObjects, BindToObject, NULL, NULL, NULL, GetAttributesOf, NULL, GetDisplayNameOf, NULL };
static void *EnumVtbl[7] = { NULL, AddRef, EnumRelease, Next, NULL, Reset, NULL };

int SHGetDesktopFolder(Folder **ppshf)
{
    const char *desktop = getenv("WINSHELL_DESKTOP");
    char *path;
    if (desktop != NULL)
        path = strdup(desktop);
    else
        asprintf(&path, "%s/Desktop", getenv("HOME"));
    *ppshf = NewFolder(path);
    return S_OK;
}
