/*
 * Drives a WhatsApp instance through HubDev. It can create the instance, get its QR code and send
 * text messages from it. Each method posts a request object to its own endpoint through
 * HubDevHttpClientUtils.PostJsonAsync and gets back a ResponseAPI. A null reply or a false status
 * becomes an InvalidOperationException. Each method builds its error text with its own local
 * GetMessageError, which states the operation and the CPF/CNPJ, plus the name or ide, followed by
 * the reason. The instance is identified by the cpfCnpj and ide pair passed to each call.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veltatec.Api.HubDev.Client.Models.WhatsApp;
using Veltatec.Api.Shared.Utils;
using Veltatec.Base.Utils;

namespace Veltatec.Api.HubDev.Client.Helpers
{
    public static class WhatsAppHelper
    {
        /// <summary>
        /// On success returns the descricao text from the reply. The CPF/CNPJ and the name are
        /// checked before any request is sent.
        /// </summary>
        public static async Task<string> CreateInstance(string cpfCnpj, string nome, string ide, CancellationToken cancellationToken = default)
        {
            // These checks reject null or empty values but not whitespace. ide is not checked.
            if (string.IsNullOrEmpty(cpfCnpj))
            {
                throw new InvalidOperationException(GetMessageError("O CPF/CNPJ não pode estar vazio."));
            } 
            if (string.IsNullOrEmpty(nome))
            {
                throw new InvalidOperationException(GetMessageError("O Nome/Razão não pode estar vazio."));
            }
            
            var req = new
            {
                cpfCnpj = cpfCnpj,
                nome = nome,
                ide = ide
            };
            
            var response = await HubDevHttpClientUtils.PostJsonAsync<ResponseAPI>("WhatsCreateInstancia", req, cancellationToken);
            if (response is null)
            {
                throw new InvalidOperationException(GetMessageError("Resposta inválida."));
            } 
            
            if(!response.status)
            {
                throw new InvalidOperationException(GetMessageError(response.erro));
            }
            
            return response.descricao;

            // The header reads "criar instância", and the message lists the CPF/CNPJ and the name
            // but not the ide.
            string GetMessageError(string motivo)
            {
                var e = new StringBuilder("Falha ao criar instância do WhatsApp API.");
                e.AppendFormat("{0}* CPF/CNPJ: {1}", StringUtils.NewLine(2), cpfCnpj.FormatCpfCnpj());
                e.AppendFormat("{0}* Nome: {1}", StringUtils.NewLine(1), nome);
                if (!string.IsNullOrEmpty(motivo))
                {
                    e.AppendFormat("{0}{1}", StringUtils.NewLine(2), motivo);
                }
                
                return e.ToString();
            }
        }
        
        /// <summary>
        /// Returns the QR code as a Base64 string. It comes from a JSON payload nested inside the
        /// outer reply.
        /// </summary>
        public static async Task<string> QrCodInstance(string cpfCnpj, string ide, CancellationToken cancellationToken = default)
        {   
            var req = new
            {
                cpfCnpj = cpfCnpj,
                ide = ide,
            };
            
            var response = await HubDevHttpClientUtils.PostJsonAsync<ResponseAPI>("WhatsQrCodeInstancia", req, cancellationToken);
            if (response is null)
            {
                throw new InvalidOperationException(GetMessageError("Resposta inválida."));
            } 
            
            if(!response.status)
            {
                throw new InvalidOperationException(GetMessageError(response.erro));
            }

            // response.json holds a second JSON document, which is deserialized into the WhatsApp
            // Response model. Its base64 field carries the image data.
            var result = SerializationUtils.JsonToObject<Response>(response.json);
            // The outer status can be true while the inner payload has no image. In that case the
            // inner message becomes the error reason.
            if (string.IsNullOrEmpty(result.base64))
            {
                throw new InvalidOperationException(GetMessageError(result.message));
            }

            return result.base64;

             string GetMessageError(string motivo)
            {
                var e = new StringBuilder("Falha ao criar Qr Code do WhatsApp API.");
                e.AppendFormat("{0}* CPF/CNPJ: {1}", StringUtils.NewLine(2), cpfCnpj.FormatCpfCnpj());
                e.AppendFormat("{0}* Ide: {1}", StringUtils.NewLine(1), ide);
                if (!string.IsNullOrEmpty(motivo))
                {
                    e.AppendFormat("{0}{1}", StringUtils.NewLine(2), motivo);
                }
                
                return e.ToString();
            }
        }

        /// <summary>
        /// Sends a text message from the instance named by ide to numero.
        /// </summary>
        public static async Task<bool> SendText(string cpfCnpj, string ide, string numero, string texto, CancellationToken cancellationToken = default)
        {   
            var req = new SendText
            {
                cpfCnpj = cpfCnpj,
                ideInstancia = ide,
                numero = numero,
                texto = texto.EncodeToBase64()
            };
            
            var response = await HubDevHttpClientUtils.PostJsonAsync<ResponseAPI>("WhatsSendText", req, cancellationToken);
            if (response is null)
            {
                throw new InvalidOperationException(GetMessageError("Resposta inválida."));
            } 
            
            if(!response.status)
            {
                throw new InvalidOperationException(GetMessageError(response.erro));
            }

            // Any false status has already thrown by this point, so this returns true whenever the
            // method completes normally.
            return response.status;

             string GetMessageError(string motivo)
            {
                var e = new StringBuilder("Falha ao enviar texto pelo WhatsApp API.");
                e.AppendFormat("{0}* CPF/CNPJ: {1}", StringUtils.NewLine(2), cpfCnpj.FormatCpfCnpj());
                e.AppendFormat("{0}* Ide: {1}", StringUtils.NewLine(1), ide);
                if (!string.IsNullOrEmpty(motivo))
                {
                    e.AppendFormat("{0}{1}", StringUtils.NewLine(2), motivo);
                }
                
                return e.ToString();
            }
        }
    }
}
