-- A user's preferences in a company as columns: the seller of his services and his default register.
CREATE OR REPLACE VIEW `VwSys_UsuarioParametro` AS
SELECT C.`cUsuario`, C.`cEmpresa`,
  MAX(CASE WHEN P.`Key` = 'AtendimentoVendedor' THEN C.`Value` END) AS `AtendimentoVendedor`,
  MAX(CASE WHEN P.`Key` = 'RegistradoraPadrao' THEN C.`Value` END) AS `RegistradoraPadrao`
FROM `TbCad_UsuarioParametroConfig` C
INNER JOIN `TbSys_UsuarioParametro` P ON P.`cUsuarioParametro` = C.`cUsuarioParametro`
GROUP BY C.`cUsuario`, C.`cEmpresa`
