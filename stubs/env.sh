# Settings that point the library at its database stand-in. psqlODBC ignores the connection
# string's DBQ, so libpq's variables choose the PostgreSQL server, database and role; the role's
# password is the one the connection string sends.
export PGHOST=localhost PGDATABASE=pos PGUSER=pos
# The given SQL writes dates month first (ToShortDateString), and the server reads them so.
export LANG=C.UTF-8 PGDATESTYLE="ISO, MDY"
