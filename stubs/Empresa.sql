-- Stand-in for the ERP's company database: the tables that the MotorII layer reads and writes.

CREATE TABLE clientes (codigo text PRIMARY KEY, nome text, numcontrib text, linhaprecos int NOT NULL DEFAULT 1, desconto float8 NOT NULL DEFAULT 0);
CREATE TABLE fornecedores (codigo text PRIMARY KEY, nome text, numcontrib text);
CREATE TABLE outrosterceiros (codigo text PRIMARY KEY, nome text, numcontrib text);
-- Keep IBAN the seventh column: ContasBancariasTerc reads it at index 6.
CREATE TABLE contasbancariasterc (tipoentidade text, entidade text, conta text, banco text, descricao text, moeda text, iban text,
    PRIMARY KEY (tipoentidade, entidade, conta));
CREATE TABLE outrasretencoes (tipoentidade text, entidade text, retencao text, taxa float8 NOT NULL DEFAULT 0,
    PRIMARY KEY (tipoentidade, entidade, retencao));
CREATE TABLE centroscusto (centro text PRIMARY KEY, descricao text);

CREATE TABLE paises (codigo text PRIMARY KEY, descricao text);
CREATE TABLE distritos (codigo text PRIMARY KEY, descricao text);
CREATE TABLE distritoconcelhos (distrito text, concelho text, descricao text, PRIMARY KEY (distrito, concelho));
CREATE TABLE distritoconcfreguesias (distrito text, concelho text, freguesia text, descricao text, PRIMARY KEY (distrito, concelho, freguesia));

-- Sales ("V") and purchase ("C") documents, numbered within module, type and series.
CREATE TABLE documentos (modulo text, tipodoc text, serie text, numdoc int, entidade text, data date,
    PRIMARY KEY (modulo, tipodoc, serie, numdoc));
CREATE TABLE linhasdocumentos (modulo text, tipodoc text, serie text, numdoc int, linha int, artigo text NOT NULL, descricao text,
    quantidade float8 NOT NULL DEFAULT 0, precounitario float8 NOT NULL DEFAULT 0,
    PRIMARY KEY (modulo, tipodoc, serie, numdoc, linha), FOREIGN KEY (modulo, tipodoc, serie, numdoc) REFERENCES documentos);
-- Files attached to a document of a module ("C" purchases, "M" current accounts).
CREATE TABLE anexos (id serial PRIMARY KEY, modulo text, tipodoc text, serie text, numdoc int, nome text, extensao text, conteudo bytea);
