/*
 * Checks the rules the journeys rely on, each test driving the real pages through Phone until a
 * rule rejects the input. Covered are field masks and inline validation, duplicate CPF and CNPJ,
 * and a wrong confirmation code. The tests also cover missing document photos and card data, and
 * the card, amount and partial-payment rules.
 */
using System.Linq;
using Cydelia.App.Views;
using Jarvis.Components.Xamarin.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace Cydelia.Tests
{
    // As regras em que as jornadas se apoiam: máscaras e validação dos campos, regras de documentos, de status e de pagamento.
    public class RegrasTests : Telefone
    {
        [Fact]
        public void Cadastro_PF_mascara_e_valida_os_campos_e_recusa_cpf_ja_cadastrado()
        {
            Abrir();
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("SOLICITE AQUI");
            Preencher(("textNome", "joão da silva"), ("textCPF", "52998224725"), ("textDataNascimento", "31021990"),
                ("textCelular", "1198765"), ("textEmail", "joao@"), ("textSenha", "12345"));
            // Masks format the typed digits, and the date mask accepts 31/02, which validation
            // rejects only on AVANÇAR.
            Assert.Equal("529.982.247-25", Campo<FormEntry>("textCPF").Text);
            Assert.Equal("31/02/1990", Campo<FormEntry>("textDataNascimento").Text);
            // Checking the terms enables AVANÇAR, which starts disabled.
            Phone.Tap("checkTermos");
            Phone.Tap("AVANÇAR");
            // Each fix is followed by AVANÇAR, and the next message is checked in turn: date,
            // celular, e-mail, then the six-character password.
            Assert.Contains("! Data inválida.", Tela);
            Phone.Type("textDataNascimento", "10/05/1990");
            Phone.Tap("AVANÇAR");
            Assert.Contains("Celular: (11) 98765  ! Preencha o campo corretamente.", Tela);
            Phone.Type("textCelular", "11987651234");
            Phone.Tap("AVANÇAR");
            Assert.Contains("! E-mail inválido.", Tela);
            Phone.Type("textEmail", "joao@exemplo.com");
            Phone.Tap("AVANÇAR");
            Assert.Contains("! Mínimo de 6 caracteres.", Tela);
            // All of these messages are inline; none of them raises an alert.
            Assert.Empty(Phone.Alerts);
            Phone.Back();
            Assert.IsType<CriarContaPF>(Phone.Page);
            Phone.Tap("CANCELAR O CADASTRO");
            Phone.Answer("SIM");
            Phone.Back();

            CadastrarPf();
            Phone.Tap("OK");
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("SOLICITE AQUI");
            // With the same person already registered by CadastrarPf, the form raises the
            // duplicate-CPF alert and stays on MINHAS INFORMAÇÕES.
            InformacoesPessoais();
            Assert.Equal("Este CPF já está cadastrado.", Phone.Alerts.Last());
            Assert.Contains("MINHAS INFORMAÇÕES", Tela);
        }

        [Fact]
        public void Codigo_de_confirmacao_errado_nao_cria_a_conta_PF()
        {
            Abrir();
            Phone.Tap("FAZER SIMULAÇÃO");
            Preencher(("textValor", "600"), ("textParcelas", "3"));
            Phone.Tap("SIMULAR");
            Phone.Tap("CONTRATAR");
            InformacoesPessoais();
            Preencher(("textValor", "600"), ("textParcelas", "3"));
            Phone.Tap("SIMULAR");
            Phone.Tap("AVANÇAR");
            Phone.Tap("AVANÇAR");
            // Going on without a bill photo is refused with an alert.
            Assert.Equal("É necessário anexar uma foto do boleto.", Phone.Alerts.Last());
            Anexar("ANEXAR BOLETO");
            // The code is chosen to differ from the one sent; after the refusal, Back lands on
            // CriarContaPF with no account made.
            Preencher(("textDescricao", "Conta de luz"), ("textCodigo", Enviado() == "0000" ? "1111" : "0000"));
            Phone.Tap("AVANÇAR");
            Assert.Equal("Código de confirmação inválido.", Phone.Alerts.Last());
            Phone.Back();
            Assert.IsType<CriarContaPF>(Phone.Page);
        }

        [Fact]
        public void Documentos_exigem_selfie_e_cartoes_completos()
        {
            Cliente();
            Phone.Tap("ENVIAR DOCUMENTOS");
            Anexar("ANEXAR DOCUMENTO");
            Phone.Tap("ENVIAR");
            // Document checks come in order: the document photo, then the selfie, then the card
            // data.
            Assert.Equal("É necessário anexar uma selfie com o documento.", Phone.Alerts.Last());
            Anexar("ANEXAR SELFIE");
            Phone.Tap("ENVIAR");
            Assert.Equal("É necessário preencher as informações do cartão. Remova os cartões que não for utilizar.", Phone.Alerts.Last());
            // A card block without its photo shows FOTO NÃO ANEXADA.
            Assert.Contains("FOTO NÃO ANEXADA", Tela);
            Anexar("ANEXAR CARTÃO");
            Phone.Type("textUltimosDigitos", "12");
            Phone.Tap("ENVIAR");
            // Two digits fail the four-digit field inline, and the page stays on EnviarDocumentos.
            Assert.Contains("4 últimos dígitos do cartão: 12  ! Preencha o campo corretamente.", Tela);
            Assert.IsType<EnviarDocumentos>(Phone.Page);
        }

        [Fact]
        public void Pagamento_recusa_cartao_invalido_valor_acima_do_que_falta_e_conta_paga_em_parte_nao_se_deleta()
        {
            Cliente();
            EnviarDocumentos("7013", "1111");
            Phone.Tap("REALIZAR PAGAMENTO");
            // A number that differs from the valid Elo one only in its last digit is refused as
            // invalid. A valid number of another card is refused for not ending in 7013, and 700
            // exceeds the 642,48 due.
            Pagar("7013", "Elo", "6362970000457014", "300");
            Assert.Equal("Número do cartão inválido.", Phone.Alerts.Last());
            Pagar("7013", "Elo", "4111111111111111", "300");
            Assert.Equal("O número informado não é o do cartão final 7013.", Phone.Alerts.Last());
            Pagar("7013", "Elo", "6362970000457013", "700");
            Assert.Equal("O valor não pode ser maior do que falta pagar (R$ 642,48).", Phone.Alerts.Last());
            Pagar("7013", "Elo", "6362970000457013", "300");
            // After paying 300 with it, the 7013 card is no longer listed for payment.
            Assert.DoesNotContain("Cartão final 7013", Tela);

            Phone.Back();
            Assert.Contains("Falta pagar R$ 342,48.", Tela);
            // A partly paid bill shows the 342,48 left and can no longer be deleted.
            Assert.DoesNotContain("DELETAR", Tela);
            Assert.Contains("REALIZAR PAGAMENTO", Tela);
        }

        [Fact]
        public void Cadastro_PJ_recusa_cnpj_invalido_e_cnpj_ja_cadastrado()
        {
            Abrir();
            Phone.Tap("SIMULAR EMPRÉSTIMO");
            Phone.Tap("PESSOA JURÍDICA");
            Phone.Tap("CONTRATAR");
            Phone.Pick("pickerTipoEmpresa", "Indústria");
            // Indústria leaves the size picker open, unlike Profissional liberal below.
            Assert.True(Phone.Find("pickerPorteEmpresa").IsEnabled);
            Phone.Pick("pickerPorteEmpresa", "Empresa de pequeno porte");
            Preencher(("textCNPJ", "11222333000182"), ("textCEP", "70150900"));
            Phone.Tap("AVANÇAR");
            // The mask still formats an invalid CNPJ, and the check is shown inline.
            Assert.Contains("CNPJ: 11.222.333/0001-82  ! CNPJ inválido.", Tela);
            Phone.Type("textCNPJ", "11222333000181");
            Phone.Tap("AVANÇAR");
            Assert.Contains("Razão social", Tela);

            Phone.Tap("CANCELAR O CADASTRO");
            Phone.Answer("SIM");
            Phone.Tap("CONTRATAR");
            Phone.Pick("pickerTipoEmpresa", "Profissional liberal");
            Assert.False(Phone.Find("pickerPorteEmpresa").IsEnabled);
            Preencher(("textCNPJ", "11222333000181"), ("textCEP", "70150900"));
            Phone.Tap("AVANÇAR");
            // The CNPJ that passed the first form is refused as already registered on the second
            // attempt.
            Assert.Equal("Este CNPJ já está cadastrado.", Phone.Alerts.Last());
        }
    }
}
