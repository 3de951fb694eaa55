CREATE PROCEDURE SpOpr_HasDadosExportar(IN pIsPostoHabilitado SMALLINT,
                                        OUT hasAbertura SMALLINT,
                                        OUT hasEncerramento SMALLINT,
                                        OUT hasLancamentoNaoFiscal SMALLINT,
                                        OUT hasVenda SMALLINT,
                                        OUT hasAfericao SMALLINT,
                                        OUT dataHora DATETIME)
BEGIN
  SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END, MIN(A.DataHoraAbertura)
    INTO hasAbertura, dataHora
    FROM TbOpr_FinanceiroRegistraAbert A
   WHERE A.Exportada = 0;

  SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END
    INTO hasEncerramento
    FROM TbOpr_FinanceiroRegistraEncer E
   WHERE E.Exportado = 0;

  SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END, LEAST(COALESCE(dataHora, MIN(L.DataHora)), COALESCE(MIN(L.DataHora), dataHora))
    INTO hasLancamentoNaoFiscal, dataHora
    FROM TbOpr_EcfLancamentoNaoFiscal L
   WHERE L.Estado = 0;

  SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END, LEAST(COALESCE(dataHora, MIN(V.DataHora)), COALESCE(MIN(V.DataHora), dataHora))
    INTO hasVenda, dataHora
    FROM TbOpr_Venda V
   WHERE V.IdGestor IS NULL
     AND (V.Estado IN (1, 9, 10, 11, 12, 13, 15) OR (V.Estado = 2 AND V.EstadoCancelamento = 0));

  SET hasAfericao = 0;
  IF pIsPostoHabilitado = 1 THEN
    SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END
      INTO hasAfericao
      FROM TbOpr_Abastecimento AB
     WHERE AB.Tipo = 1 AND AB.Estado = 2;
  END IF;

  SELECT 0;
END
GO
