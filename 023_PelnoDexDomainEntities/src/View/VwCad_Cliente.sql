-- The customers (ClienteVW) with the keys of their person's default address, default phone (else their first),
-- first e-mail, first reference and latest history entry (each NULL when the person has none); blocked as
-- ClienteOperacaoBusiness.IsBloqueado decides it (the open block/release record, blocked when there is none); the
-- limit of the open limit record (else 0). Every column comes from a table: none goes as a fixed NULL.
CREATE OR REPLACE VIEW `VwCad_Cliente` AS
SELECT c.*, (SELECT MIN(en.`cEndereco`) FROM `TbCad_PessoaEndereco` en WHERE en.`cPessoa` = c.`cPessoa` AND en.`Padrao` = 1) AS `cEndereco`,
  (SELECT f.`cFone` FROM `TbCad_PessoaFone` f WHERE f.`cPessoa` = c.`cPessoa` ORDER BY f.`Padrao` DESC, f.`cFone` LIMIT 1) AS `cFone`,
  (SELECT MIN(em.`cEmail`) FROM `TbCad_PessoaEmail` em WHERE em.`cPessoa` = c.`cPessoa`) AS `cEmail`,
  (SELECT MIN(r.`cReferencia`) FROM `TbCad_PessoaReferencia` r WHERE r.`cPessoa` = c.`cPessoa`) AS `cReferencia`,
  (SELECT h.`cPessoaHistorico` FROM `TbCad_PessoaHistorico` h WHERE h.`cPessoa` = c.`cPessoa`
    ORDER BY h.`Data` DESC, h.`Hora` DESC, h.`cPessoaHistorico` DESC LIMIT 1) AS `cPessoaHistorico`,
  COALESCE((SELECT b.`Bloqueado` FROM `TbOpr_ClienteBloqueioLiberacao` b WHERE b.`cCliente` = c.`cCliente` AND b.`DataEncerramento` IS NULL
    ORDER BY b.`cOperacao` DESC LIMIT 1), 1) AS `Bloqueado`,
  COALESCE((SELECT l.`ValorLimite` FROM `TbOpr_ClienteLimite` l WHERE l.`cCliente` = c.`cCliente` AND l.`DataEncerramento` IS NULL
    ORDER BY l.`cOperacao` DESC LIMIT 1), 0) AS `ValorLimite`
FROM `TbCad_Cliente` c
