-- The PDV supervisors (SupervisorPdvVW): the users with operational supervisor rights, under their default company,
-- each right under the name the PDV keeps.
CREATE OR REPLACE VIEW `VwCad_SupervisorPDV` AS
SELECT u.`cEmpresaPadrao` AS `cEmpresa`, s.`cUsuario` AS `cSupervisor`, u.`Nome` AS `Descricao`, s.`Senha` AS `Senha`,
  s.`IsLiberarClienteContasEmAtraso` AS `LiberarClienteComDplEmAtraso`, s.`IsLiberarLimiteCliente` AS `LiberarClienteComLimiteInsufi`,
  s.`IsLiberarClienteBloqueado` AS `LiberarClienteBloqueado`, s.`IsLiberarEstoqueProduto` AS `LiberarProdutoComEstoqueInsufi`,
  s.`IsCancelamentoVenda` AS `LiberarCancelamentoVenda`, s.`IsCancelamentoVendaItem` AS `LiberarCancelamentoItem`,
  s.`IsLiberarImpressaoSaldoCaixa` AS `LiberarImpressaoSaldoRegistra`, s.`IsLiberarRetornoPreVendaBalcao` AS `LiberarRetornoVendaBalcao`,
  s.`IsLiberarAberturaRegistradora` AS `LiberarAberturaRegistradora`, s.`IsLiberarEncerramentoRegistradora` AS `LiberarFechamentoRegistradora`,
  s.`IsLiberarSangriaRegistradora` AS `LiberarSangriaRegistradora`, s.`IsLiberarSuprimentoRegistradora` AS `LiberarSuprimentoRegistradora`,
  s.`IsLiberarAberturaGaveta` AS `LiberarAberturaGaveta`, s.`IsLiberarReimpressaoVenda` AS `LiberarReimpressaoVenda`,
  s.`IsLiberarRecebimento` AS `LiberarBaixaDpl`, s.`IsLiberarAlteracaoEncerrantes` AS `LiberarAlterarEncerrantes`,
  s.`IsLiberarAfericao` AS `LiberarAfericao`, s.`IsLiberarVendaChequeClienteSemCadastro` AS `LiberarVendaChClienteSemCad`,
  s.`QtdDiasLiberarClienteComDplEmAtraso` AS `QtdDiasLiberarClienteDplAtraso`, s.`DescontoMaximoGeral` AS `DescontoMaximoGeral`,
  s.`DescontoMaximoRecebimento` AS `DescontoBaixa`, NULL AS `DescontoBaixaValorCapital`
FROM `TbCad_SupervisorOperacional` s
INNER JOIN `TbCad_Usuario` u ON u.`cUsuario` = s.`cUsuario`
