-- The PDV tables the pump monitor reads and writes (Aplicacao=Pdv), with the columns the PDV's
-- entity mappings give them (AbastecimentoBicoVO, ProdutoVO, VendedorVO, SupervisorVO,
-- AbastecimentoLeituraVO, AbastecimentoLeituraVW), the pump values with three decimals.
CREATE TABLE TbCad_Produto (cProduto NUMERIC(15,0) NOT NULL PRIMARY KEY, Descricao VARCHAR(120) NULL, PrecoVenda NUMERIC(15,3) NOT NULL);
CREATE TABLE TbCad_AbastecimentoBico (cAbastecimentoBico NUMERIC(15,0) NOT NULL PRIMARY KEY, Descricao VARCHAR(40) NULL,
  Bico VARCHAR(10) NULL, BicoAlternativo VARCHAR(10) NULL, cProduto NUMERIC(15,0) NULL);
CREATE TABLE TbCad_Vendedor (cVendedor NUMERIC(15,0) NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NULL, Senha VARCHAR(100) NULL,
  CartaoID VARCHAR(40) NULL, CartaoRegistroId VARCHAR(40) NULL);
CREATE TABLE TbCad_Supervisor (cSupervisor NUMERIC(15,0) NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NULL, Senha VARCHAR(100) NULL);
CREATE TABLE TbOpr_AbastecimentoLeitura (cLeitura NUMERIC(15,0) NOT NULL PRIMARY KEY, Bico VARCHAR(60) NOT NULL, DataHora DATETIME NOT NULL,
  PrecoUnitario NUMERIC(15,3) NOT NULL, VolumeTotal NUMERIC(15,3) NOT NULL, PrecoTotal NUMERIC(15,2) NOT NULL, Encerrante NUMERIC(15,2) NOT NULL,
  CartaoID VARCHAR(60) NULL, RegistroID VARCHAR(60) NULL, Estado INT NOT NULL, IsBloqueado BIT NULL);
CREATE VIEW VwOpr_AbastecimentoLeitura AS
  SELECT L.cLeitura, L.Bico, L.DataHora, L.PrecoUnitario, L.VolumeTotal, L.PrecoTotal, L.Encerrante, L.CartaoID, L.RegistroID,
    B.cAbastecimentoBico AS BicoId, B.Descricao AS BicoDescricao, B.BicoAlternativo, V.cVendedor AS VendedorId, V.Descricao AS VendedorDescricao,
    P.cProduto AS ProdutoId, P.Descricao AS ProdutoDescricao, L.Estado, L.IsBloqueado
  FROM TbOpr_AbastecimentoLeitura L
  LEFT JOIN TbCad_AbastecimentoBico B ON B.Bico = L.Bico
  LEFT JOIN TbCad_Produto P ON P.cProduto = B.cProduto
  LEFT JOIN TbCad_Vendedor V ON V.CartaoID = L.CartaoID;
-- A forecourt of four nozzles (numbered as the CompanyTec/Hiro controller numbers them), two attendants and a
-- supervisor whose password is 1234 (stored as EncryptUtils.Encrypt gives it).
INSERT INTO TbCad_Produto VALUES (1, 'GASOLINA COMUM', 5.890), (2, 'ETANOL', 3.990), (3, 'DIESEL S10', 6.190);
INSERT INTO TbCad_AbastecimentoBico VALUES (1, 'BOMBA 1 GASOLINA', '01', NULL, 1), (2, 'BOMBA 1 ETANOL', '02', NULL, 2),
  (3, 'BOMBA 2 GASOLINA', '03', NULL, 1), (4, 'BOMBA 2 DIESEL', '04', NULL, 3);
INSERT INTO TbCad_Vendedor VALUES (1, 'JOAO FRENTISTA', NULL, NULL, NULL), (2, 'MARIA FRENTISTA', NULL, NULL, NULL);
INSERT INTO TbCad_Supervisor VALUES (1, 'GERENTE', 'B956E645A279753E');
