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
