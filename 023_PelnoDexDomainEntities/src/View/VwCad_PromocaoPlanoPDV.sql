-- The payment forms (the PDV's plans) each promotion is limited to (the PDV server's PromocaoPlano).
CREATE OR REPLACE VIEW `VwCad_PromocaoPlanoPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, f.`cPromocao` AS `cPromocao`, f.`cFormaPagamento` AS `cPlano`
FROM `TbCad_PromocaoFormaPagamento` f
INNER JOIN `TbCad_Promocao` p ON p.`cPromocao` = f.`cPromocao`
