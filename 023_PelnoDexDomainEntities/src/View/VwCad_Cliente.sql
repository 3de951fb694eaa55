-- The customers (ClienteVW) with the keys of their default address; the rest of what the view adds goes as none.
CREATE OR REPLACE VIEW `VwCad_Cliente` AS
SELECT c.*, (SELECT MIN(en.`cEndereco`) FROM `TbCad_PessoaEndereco` en WHERE en.`cPessoa` = c.`cPessoa` AND en.`Padrao` = 1) AS `cEndereco`,
  NULL AS `cFone`, NULL AS `cEmail`, NULL AS `cReferencia`, NULL AS `cPessoaHistorico`, 0 AS `Bloqueado`, 0 AS `ValorLimite`
FROM `TbCad_Cliente` c
