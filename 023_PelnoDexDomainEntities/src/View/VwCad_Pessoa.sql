-- The people (PessoaVW) with the keys of their default address and phone and of their first e-mail.
CREATE OR REPLACE VIEW `VwCad_Pessoa` AS
SELECT p.*,
  (SELECT MIN(en.`cEndereco`) FROM `TbCad_PessoaEndereco` en WHERE en.`cPessoa` = p.`cPessoa` AND en.`Padrao` = 1) AS `cEndereco`,
  (SELECT MIN(f.`cFone`) FROM `TbCad_PessoaFone` f WHERE f.`cPessoa` = p.`cPessoa` AND f.`Padrao` = 1) AS `cFone`,
  (SELECT MIN(em.`cEmail`) FROM `TbCad_PessoaEmail` em WHERE em.`cPessoa` = p.`cPessoa`) AS `cEmail`
FROM `TbCad_Pessoa` p
