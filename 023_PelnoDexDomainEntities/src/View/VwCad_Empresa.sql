-- The companies (EmpresaVW) with the keys of their person's default address and phone.
CREATE OR REPLACE VIEW `VwCad_Empresa` AS
SELECT e.*,
  (SELECT MIN(en.`cEndereco`) FROM `TbCad_PessoaEndereco` en WHERE en.`cPessoa` = e.`cPessoa` AND en.`Padrao` = 1) AS `cEndereco`,
  (SELECT MIN(f.`cFone`) FROM `TbCad_PessoaFone` f WHERE f.`cPessoa` = e.`cPessoa` AND f.`Padrao` = 1) AS `cFone`
FROM `TbCad_Empresa` e
