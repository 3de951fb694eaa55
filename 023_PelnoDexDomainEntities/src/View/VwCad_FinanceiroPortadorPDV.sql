-- The bearers of receivables as the PDV keeps them (FinanceiroPortadorPdvVW).
CREATE OR REPLACE VIEW `VwCad_FinanceiroPortadorPDV` AS
SELECT p.`cFinanceiroPortador` AS `cPortador`, p.`Descricao` AS `Descricao`
FROM `TbCad_FinanceiroPortador` p
