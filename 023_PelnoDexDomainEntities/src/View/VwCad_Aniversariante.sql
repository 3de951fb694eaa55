-- The customers who are people (AniversarianteVW), one row per person, with the day, month and year of their birth,
-- their first e-mail and their default phone (else their first).
CREATE OR REPLACE VIEW `VwCad_Aniversariante` AS
SELECT p.`cPessoa`, pf.`Sexo`, DAY(pf.`NascimentoData`) AS `Dia`, MONTH(pf.`NascimentoData`) AS `Mes`, YEAR(pf.`NascimentoData`) AS `Ano`,
  p.`NomeRazao` AS `Nome`,
  (SELECT em.`Email` FROM `TbCad_PessoaEmail` em WHERE em.`cPessoa` = p.`cPessoa` ORDER BY em.`cEmail` LIMIT 1) AS `Email`,
  (SELECT f.`Fone` FROM `TbCad_PessoaFone` f WHERE f.`cPessoa` = p.`cPessoa` ORDER BY f.`Padrao` DESC, f.`cFone` LIMIT 1) AS `Fone`
FROM `TbCad_Cliente` c
INNER JOIN `TbCad_Pessoa` p ON p.`cPessoa` = c.`cPessoa`
INNER JOIN `TbCad_PessoaFisica` pf ON pf.`cPessoa` = p.`cPessoa`
WHERE pf.`NascimentoData` IS NOT NULL
