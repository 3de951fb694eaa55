-- The delivery people by their person's name (the PDV server's Entregador).
CREATE OR REPLACE VIEW `VwCad_EntregadorPDV` AS
SELECT d.`cEntregador` AS `cEntregador`, p.`NomeRazao` AS `Nome`
FROM `TbCad_Entregador` d
INNER JOIN `TbCad_Pessoa` p ON p.`cPessoa` = d.`cPessoa`
