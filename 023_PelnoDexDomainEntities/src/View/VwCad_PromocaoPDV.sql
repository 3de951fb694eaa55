-- The promotions of each company with their period (the PDV server's Promocao).
CREATE OR REPLACE VIEW `VwCad_PromocaoPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, p.`cPromocao` AS `cPromocao`, p.`DataInicio` AS `DataInicial`, p.`DataEncerramento` AS `DataFinal`
FROM `TbCad_Promocao` p
