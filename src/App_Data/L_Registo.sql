-- The audit table that AppADO (EF6) writes to: schema dbo, table L_Registo.
CREATE SCHEMA IF NOT EXISTS "dbo";
CREATE TABLE IF NOT EXISTS "dbo"."L_Registo" (
    "Id" serial PRIMARY KEY,
    "SessionId" text,
    "Data" timestamp NOT NULL,
    "Utilizador" text,
    "Empresa" text,
    "Classe" text,
    "Metodo" text,
    "Argumentos" text
);
