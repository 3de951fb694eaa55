-- The load each PDV operator has pending (OperadorCargaPdvVW), under the names the PDV server reads.
CREATE OR REPLACE VIEW `VwOpr_OperadorCargaPDV` AS
SELECT c.`cUsuario` AS `cOperador`, c.`Configuracoes` AS `IsReceberConfiguracoes`, c.`Produtos` AS `IsReceberProdutos`,
  c.`Clientes` AS `IsReceberClientes`, c.`IsApenasAlterados` AS `IsRecebimentoParcial`
FROM `TbOpr_OperadorCargaPDV` c
