/* Stands in for SqlciperDll.dll as belmeto's NativeMethod imports it (cdecl): one SQLCipher database
   connection (Debian's libsqlcipher), queried into sqlite3_get_table results. */
#define SQLITE_HAS_CODEC
#include <string.h>
#include <sqlite3.h>

typedef struct { int nRow, nColumn; char **pResult; } QueryResult;

static sqlite3 *db;

void sqlite_close(void)
{
    sqlite3_close(db);
    db = NULL;
}

/* Opens path (`\` read as `/`) read-write with key; 1 when a query on it works. */
int sqlite_connect(const char *path, const char *key)
{
    char p[strlen(path) + 1];
    for (int i = 0; (p[i] = path[i] == '\\' ? '/' : path[i]); i++) ;
    sqlite_close();
    if (sqlite3_open_v2(p, &db, SQLITE_OPEN_READWRITE, NULL) == SQLITE_OK && sqlite3_key(db, key, strlen(key)) == SQLITE_OK
        && sqlite3_exec(db, "SELECT count(*) FROM sqlite_master", NULL, NULL, NULL) == SQLITE_OK) return 1;
    sqlite_close();
    return 0;
}

/* The header row of column names, then the rows; all zero on an error. */
QueryResult sqlite_query(const char *sql)
{
    QueryResult r = { 0, 0, NULL };
    if (!db || sqlite3_get_table(db, sql, &r.pResult, &r.nRow, &r.nColumn, NULL) != SQLITE_OK) {
        sqlite3_free_table(r.pResult);
        r.nRow = r.nColumn = 0;
        r.pResult = NULL;
    }
    return r;
}

void sqlite_free(QueryResult r) { sqlite3_free_table(r.pResult); }
