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

-- Reference tables.
CREATE TABLE condpagamentos (codigo text PRIMARY KEY, descricao text, dias int NOT NULL DEFAULT 0);
CREATE TABLE modospag (codigo text PRIMARY KEY, descricao text);
CREATE TABLE familias (codigo text PRIMARY KEY, descricao text);
CREATE TABLE subfamilias (familia text, codigo text, descricao text, PRIMARY KEY (familia, codigo));
CREATE TABLE tiposartigo (codigo text PRIMARY KEY, descricao text);
CREATE TABLE marcas (codigo text PRIMARY KEY, descricao text);
CREATE TABLE modelos (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposfaltas (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposterceiros (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposdocumentosvenda (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposdocumentoscompra (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposdocumentoscct (codigo text PRIMARY KEY, descricao text, natureza text, tipodocumento text,
    clientes boolean NOT NULL DEFAULT false, outrosdevedores boolean NOT NULL DEFAULT false);
-- Document series of the modules "V" sales, "C" purchases and "M" current accounts.
CREATE TABLE series (modulo text, tipodoc text, serie text, descricao text, numvias int NOT NULL DEFAULT 1, PRIMARY KEY (modulo, tipodoc, serie));
CREATE TABLE bancos (codigo text PRIMARY KEY, descricao text);
CREATE TABLE contasbancarias (banco text, conta text, descricao text, iban text, PRIMARY KEY (banco, conta));
CREATE TABLE unidadesexploracao (codigo text PRIMARY KEY, descricao text);
CREATE TABLE artigomoedas (artigo text, moeda text, unidade text, pvp1 float8 NOT NULL DEFAULT 0, pvp2 float8 NOT NULL DEFAULT 0,
    pvp3 float8 NOT NULL DEFAULT 0, pvp4 float8 NOT NULL DEFAULT 0, pvp5 float8 NOT NULL DEFAULT 0, pvp6 float8 NOT NULL DEFAULT 0,
    PRIMARY KEY (artigo, moeda, unidade));
CREATE TABLE categorias (codigo text PRIMARY KEY, descricao text);
CREATE TABLE departamentos (codigo text PRIMARY KEY, descricao text);
CREATE TABLE tiposhoraextra (codigo text PRIMARY KEY, descricao text);
CREATE TABLE ivas (codigo text PRIMARY KEY, descricao text, taxa float8 NOT NULL DEFAULT 0);
CREATE TABLE armazens (codigo text PRIMARY KEY, descricao text);
CREATE TABLE vendedores (codigo text PRIMARY KEY, nome text);
CREATE TABLE docvendasintegracao (id serial PRIMARY KEY, docorigemid int, tipodoc text, serie text, numdoc int);
CREATE TABLE docvendasintegracaoartigos (artigo text PRIMARY KEY, descricao text);
CREATE TABLE transformacoesdocs (tipodocorigem text, tipodocdestino text, PRIMARY KEY (tipodocorigem, tipodocdestino));
CREATE TABLE doccustosintegracao (id serial PRIMARY KEY, tipodoc text, serie text, numdoc int);
CREATE TABLE doccustosintegracaoartigos (artigo text PRIMARY KEY, descricao text);
-- Ledger accounts of entities, and the root accounts the automatic rule builds on.
CREATE TABLE contascbl (tabela text, ano text, plano text, entidade text, coluna text, conta text, PRIMARY KEY (tabela, ano, plano, entidade, coluna));
CREATE TABLE contascblraiz (tabela text, ano text, plano text, coluna text, conta text, PRIMARY KEY (tabela, ano, plano, coluna));

-- Items and their stock in each warehouse (their prices are in artigomoedas).
CREATE TABLE artigos (codigo text PRIMARY KEY, descricao text, familia text, unidade text, anulado boolean NOT NULL DEFAULT false);
CREATE TABLE artigosarmazens (artigo text, armazem text, stock float8 NOT NULL DEFAULT 0, PRIMARY KEY (artigo, armazem));

-- Current-account documents, numbered within type and series.
CREATE TABLE contascorrentes (tipodoc text, serie text, numdoc int, entidade text, numdocexterno text, data date, valor float8 NOT NULL DEFAULT 0,
    PRIMARY KEY (tipodoc, serie, numdoc));
