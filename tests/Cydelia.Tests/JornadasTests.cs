/*
 * Each test runs one user journey through the app's real pages. It drives them with Phone by
 * element text, x:Name or screen number, then checks the rendered screen text, the alerts raised
 * and the type of the current page. Tests that start on an account list call Cliente, and the
 * others call Abrir. Phone waits for the main thread to go idle after each action, so assertions
 * can follow an action directly. The resend countdown keeps changing after its action returns, so
 * it is awaited with WaitUntil.
 */
using System.Linq;
using Cydelia.App.Views;
using Jarvis.Components.Xamarin.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace Cydelia.Tests
{
    // Um teste por jornada, pelas páginas reais contra o servidor substituto.
    public class JornadasTests : Telefone
    {
        [Fact]
        public void Primeira_vez_mostra_a_apresentacao_e_depois_abre_o_login()
        {
            // With the presentation not yet marked as seen, the app opens on Apresentacao, and
            // three PRÓXIMO taps reach the step where FECHAR closes it.
            Abrir(apresentacaoExibida: false);
            Assert.IsType<Apresentacao>(Phone.Page);
            Assert.Contains("SAIA DO SUFOCO!", Tela);
            for (var i = 0; i < 3; i++)
                Phone.Tap("PRÓXIMO");
            Phone.Tap("FECHAR");
            Assert.IsType<Login>(Phone.Page);
            // Login replaces the presentation as the only page on the stack, so back cannot return
            // to it.
            Assert.Single(Phone.Page.Navigation.NavigationStack);

            // A second Start with a fresh App skips the presentation. Start resets only the
            // phone's lists, alert and photo, so the seen mark outlasts the restart.
            Phone.Start(() => new Cydelia.App.App());
            Assert.IsType<Login>(Phone.Page);
        }

        [Fact]
        public void Login_leva_a_home_e_recusa_senha_errada_e_cpf_invalido()
        {
            Abrir();
            CadastrarPf();
            Phone.Tap("OK");

            // An empty form is refused field by field: the required-field message sits on the CPF
            // entry, and an invalid CPF is shown beside the field without any alert.
            Phone.Tap("LOGIN");
            Assert.Equal("Campo obrigatório.", Campo<StyleEntry>("textCPF").AlertText);
            Preencher(("textCPF", "111.111.111-12"), ("textSenha", "Segredo1"));
            Phone.Tap("LOGIN");
            Assert.Contains("CPF: 111.111.111-12  ! CPF inválido.", Tela);
            Assert.Empty(Phone.Alerts);

            // A wrong password comes back as an alert, unlike the CPF check; Entrar with no
            // argument then logs in.
            Entrar("errada");
            Assert.Equal("CPF ou senha inválidos.", Phone.Alerts.Single());
            Entrar();
            Assert.IsType<Home>(Phone.Page);
            // The asterisk marks the current tab, so Home opens on Minhas contas.
            Assert.Contains("Abas: *1 Minhas contas | 2 Meu perfil", Tela);
        }

        [Fact]
        public void Recuperar_senha_envia_uma_senha_nova_que_entra()
        {
            Abrir();
            CadastrarPf();
            Phone.Tap("OK");
            // Tapping the password entry by its x:Name opens RecuperarSenha.
            Phone.Tap("textSenha");
            Assert.IsType<RecuperarSenha>(Phone.Page);
            Preencher(("textCPF", Cpf), ("textCelular", "(11) 99999-0000"));
            Phone.Tap("RECUPERAR");
            // Recovery asks for confirmation first; after SIM, a celular that does not match the
            // CPF ends in an alert.
            Phone.Answer("SIM");
            Assert.Equal("CPF ou celular não conferem com nenhum cadastro.", Phone.Alerts.Last());

            // Only the celular is retyped; the CPF typed above is still in its field, as the
            // second attempt succeeds.
            Phone.Type("textCelular", Celular);
            Phone.Tap("RECUPERAR");
            Assert.Equal("Confirmar a recuperação de senha?", Phone.WaitingAlert);
            Phone.Answer("SIM");
            Assert.IsType<Login>(Phone.Page);
            // The new password is read from the sent message: the group takes the non-space text
            // after "senha Cydelia é" up to the period.
            Entrar(Enviado(@"senha Cydelia é (\S+)\."));
            Assert.IsType<Home>(Phone.Page);
        }

        [Fact]
        public void Fazer_simulacao_mostra_a_oferta_e_contratar_abre_o_cadastro()
        {
            Abrir();
            Phone.Tap("FAZER SIMULAÇÃO");
            Phone.Tap("SIMULAR");
            // An empty value shows as ___ with the zero-value message. Next, 50 falls under the R$
            // 60,00 minimum, and then 13 installments fall outside the range of 2 to 12.
            Assert.Contains("Valor: ___  ! Informe uma valor maior que 0", Tela);
            Preencher(("textValor", "50"), ("textParcelas", "3"));
            Phone.Tap("SIMULAR");
            Assert.Contains("! Nós só realizamos pagamentos de contas a partir de R$ 60,00", Tela);
            // The value is typed in Brazilian format, with a dot for thousands and a comma for
            // cents.
            Preencher(("textValor", "1.234,56"), ("textParcelas", "13"));
            Phone.Tap("SIMULAR");
            Assert.Contains("! Informe uma parcela de 2 até 12", Tela);

            Phone.Type("textParcelas", "12");
            Phone.Tap("SIMULAR");
            // 12 × 127,76 = 1.533,12, which is more than the 1.234,56 typed, so the installments
            // total more than the bill.
            Assert.Contains("Sua conta pode ser parcelada em 12x de R$ 127,76 no cartão.", Tela);
            Phone.Tap("CONTRATAR");
            Assert.IsType<CriarContaPF>(Phone.Page);
        }

        [Fact]
        public void Criar_conta_PF_ate_parabens_e_entrar_com_a_senha_escolhida()
        {
            Abrir();
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("SOLICITE AQUI");
            // AVANÇAR starts disabled. The terms link is tapped by the screen number that Numero
            // gives for its text.
            Assert.False(Phone.Find("AVANÇAR").IsEnabled);
            Phone.Tap(Numero("termos de uso."));
            Assert.IsType<TermoUso>(Phone.Page);
            Phone.Back();
            Phone.Tap("CANCELAR O CADASTRO");
            // Back does not leave the form: after NÃO and Back the page is still CriarContaPF, and
            // only SIM on the cancel alert returns to CriarConta.
            Phone.Answer("NÃO");
            Phone.Back();
            Assert.IsType<CriarContaPF>(Phone.Page);
            Phone.Tap("CANCELAR O CADASTRO");
            Phone.Answer("SIM");
            Assert.IsType<CriarConta>(Phone.Page);
            Phone.Back();

            CadastrarPf(senha: "Segredo1");
            Phone.Tap("OK");
            Assert.IsType<Login>(Phone.Page);
            // After registration, Login is the only page on the stack, and the password chosen in
            // the form logs in.
            Assert.Single(Phone.Page.Navigation.NavigationStack);
            Entrar("Segredo1");
            Assert.IsType<Home>(Phone.Page);
        }

        [Fact]
        public void Criar_conta_abre_o_formulario_de_pessoa_ou_de_empresa()
        {
            Abrir();
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("SOLICITE AQUI");
            Assert.IsType<CriarContaPF>(Phone.Page);
            Phone.Tap("CANCELAR O CADASTRO");
            Phone.Answer("SIM");
            Phone.Tap("EMPRESA");
            // Choosing EMPRESA swaps the illustration, which the screen shows by its image name.
            Assert.Contains("[imagem img_pj]", Tela);
            Phone.Tap("SOLICITE AQUI");
            Assert.IsType<CriarContaPJ>(Phone.Page);
        }

        [Fact]
        public void Simular_emprestimo_divide_o_valor_e_contratar_abre_o_formulario()
        {
            Abrir();
            Phone.Tap("SIMULAR EMPRÉSTIMO");
            // The test fixes two results: setting the slider to 460 gives the stepper 500, and
            // setting the stepper to 2000 here leaves the slider at 500.
            Phone.Set("slider", 460);
            Assert.Equal(500, Campo<Stepper>("stepper").Value);
            Phone.Set("stepper", 2000);
            Assert.Equal(500, Campo<Slider>("slider").Value);

            Phone.Tap("PESSOA JURÍDICA");
            Phone.Set("stepper", 2000);
            // With PESSOA JURÍDICA, 2000 in 4 installments gives 2000 / 4 = 500 each, and the
            // count is shown with two digits, as 04.
            Phone.Tap("4x");
            Assert.Equal("R$ 2.000", Campo<Label>("labelValorEmprestimo").Text);
            Assert.Equal("04 parcela(s)", Campo<Label>("labelQntParcela").Text);
            Assert.Equal("R$ 500", Campo<Label>("labelValorParcela").Text);
            Phone.Tap("CONTRATAR");
            Assert.IsType<CriarContaPJ>(Phone.Page);
        }

        [Fact]
        public void Criar_conta_PJ_ate_cadastro_concluido()
        {
            Abrir();
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("EMPRESA");
            Phone.Tap("SOLICITE AQUI");
            Phone.Tap("AVANÇAR");
            Assert.Equal("Selecione uma opção.", Campo<MaterialPicker>("pickerTipoEmpresa").AlertText);
            Phone.Pick("pickerTipoEmpresa", "Comércio varejista");
            var porte = Campo<MaterialPicker>("pickerPorteEmpresa");
            // Comércio varejista fixes the size to Micro empresa and locks the picker; RegrasTests
            // shows that Indústria leaves it open.
            Assert.Equal("Micro empresa", porte.SelectedItem);
            Assert.False(porte.IsEnabled);
            Preencher(("textCNPJ", "11222333000181"), ("textCEP", "01001000"));
            // The CNPJ entry formats the 14 typed digits with dots, a slash and a dash.
            Assert.Equal("11.222.333/0001-81", Campo<MaterialEntry>("textCNPJ").Text);
            Phone.Tap("AVANÇAR");

            Preencher(("textRazaoSocial", "Padaria Pão Bom Ltda"), ("textNomeFantasia", "Pão Bom"), ("textDescricaoAtividade", "Padaria"),
                ("textTelefone", "1133334444"), ("textNomeSocio", "Maria Souza"), ("textCelular", "11987654321"), ("textEmail", "maria@paobom.com.br"));
            Phone.Pick("pickerRamoAtividade", "Alimentação");
            Phone.Tap("AVANÇAR");
            // The CEP fills the address: the street arrives disabled and the city filled, so only
            // the number is left to type.
            Assert.Contains("Rua: Praça da Sé  (desativado)", Tela);
            Assert.Contains("Cidade: São Paulo", Tela);
            Phone.Type("textNumero", "100");
            Phone.Tap("AVANÇAR");
            Phone.Set("stepper", 2000);
            Phone.Tap("AVANÇAR");
            Assert.Contains("ENVIAR NOVAMENTE", Tela);
            // The resend button counts down after the code is sent. WaitUntil polls until it reads
            // 29, and the button stays disabled while counting.
            Assert.True(Phone.WaitUntil(() => Campo<MaterialButton>("buttonGerarCodigo").Text == "ENVIAR NOVAMENTE (29)"));
            Assert.False(Phone.Find("buttonGerarCodigo").IsEnabled);

            // This picks a code that surely differs from the one sent, whatever Enviado returns.
            Phone.Type("textCodigo", Enviado() == "0000" ? "1111" : "0000");
            Phone.Tap("CONFIRMAR");
            Assert.Equal("Código de confirmação inválido.", Phone.Alerts.Last());
            Phone.Type("textCodigo", Enviado());
            Phone.Tap("CONFIRMAR");
            Assert.IsType<CadastroConcluido>(Phone.Page);
            Assert.Contains("Parabéns! Seu cadastro foi recebido com sucesso.", Tela);
            Phone.Tap("OK");
            Assert.IsType<Login>(Phone.Page);
        }

        [Fact]
        public void Minhas_contas_lista_abre_e_deleta_a_conta()
        {
            Cliente();
            Assert.Contains("Aguardando documentos", Tela);
            Assert.Contains("R$ 214,16", Tela);
            Phone.Tap("Conta de luz");
            // Tapping a bill opens its attachment's address, and downloading it gives back exactly
            // the bytes of the photo file.
            Assert.Equal(System.IO.File.ReadAllBytes(Foto), Baixar(Phone.Uris.Single()));
            Phone.Refresh("list");
            Phone.Tap("DELETAR");
            // NÃO on the delete alert keeps the bill; SIM removes it from the list.
            Phone.Answer("NÃO");
            Assert.Contains("Conta de luz", Tela);
            Phone.Tap("DELETAR");
            Phone.Answer("SIM");
            Assert.DoesNotContain("Conta de luz", Tela);
        }

        [Fact]
        public void Pagar_outra_conta_acrescenta_uma_conta_na_lista()
        {
            Cliente();
            Phone.Tap("PAGAR OUTRA CONTA");
            Preencher(("textValor", "250,5"), ("textParcelas", "4"));
            Phone.Tap("SIMULAR");
            // 250,5 is accepted and shown as 250,50, and 4 installments of 68,20 total 272,80.
            Assert.Contains("Sua conta pode ser parcelada em 4x de R$ 68,20 no cartão.", Tela);
            Phone.Type("textDescricao", "Conta de telefone");
            Phone.Tap("ENVIAR");
            // A description alone is not enough to send: the bill photo is required.
            Assert.Equal("É necessário anexar uma foto do boleto", Phone.Alerts.Last());
            Anexar("ANEXAR BOLETO");
            Phone.Tap("ENVIAR");
            Assert.IsType<Home>(Phone.Page);
            Assert.Contains("Conta de telefone", Tela);
            Assert.Contains("R$ 250,50", Tela);
        }

        [Fact]
        public void Enviar_documentos_com_fotos_e_dois_cartoes()
        {
            Cliente();
            Phone.Tap("ENVIAR DOCUMENTOS");
            Assert.Contains("Você pode adicionar até 2 cartões para pagamento.", Tela);
            Phone.Tap(Numero("VER EXEMPLO"));
            // The example opens as a page whose first line under the title is the example image.
            Assert.Equal("[imagem img_exemplo_documento]", Tela.Split('\n')[1].Trim());
            Phone.Tap("FECHAR");
            Phone.Tap("ANEXAR DOCUMENTO");
            // With no photo set, the camera reports itself unavailable through an alert.
            Assert.Equal("Câmera não disponível.", Phone.Alerts.Last());
            Phone.Tap("ENVIAR");
            Assert.Equal("É necessário anexar uma foto do documento.", Phone.Alerts.Last());
            Phone.Tap("ADICIONAR CARTÃO");
            Phone.Tap("ADICIONAR CARTÃO");
            // Each ADICIONAR CARTÃO adds a card block with its own last-digits field, up to the
            // two the screen announces, and REMOVER CARTÃO takes one away.
            Assert.Equal(2, Tela.Split('\n').Count(l => l.Contains("dígitos do cartão:")));
            Phone.Tap("REMOVER CARTÃO");
            Assert.Single(Tela.Split('\n'), l => l.Contains("dígitos do cartão:"));
            Phone.Back();

            // After documents are sent, the bill moves from Aguardando documentos to Aguardando
            // pagamento and offers REALIZAR PAGAMENTO.
            EnviarDocumentos("7013", "1111");
            Assert.Equal("Documentos enviados com sucesso.", Phone.Alerts.Last());
            Assert.Contains("Aguardando pagamento", Tela);
            Assert.Contains("REALIZAR PAGAMENTO", Tela);
        }

        [Fact]
        public void Realizar_pagamento_com_dois_cartoes_Elo_paga_a_conta()
        {
            Cliente();
            EnviarDocumentos("7013", "7013");
            Phone.Tap("REALIZAR PAGAMENTO");
            Assert.Contains("Valor a pagar: R$ 642,48", Tela);
            Phone.Tap(Numero("termos de aceite"));
            Assert.Contains("Reconheço a dívida de R$ 642,48", Tela);
            Assert.Contains("Ass.: João Da Silva", Tela);
            Phone.Tap("FECHAR");
            Assert.False(Phone.Find("ENVIAR").IsEnabled);

            Pagar("7013", "Elo", "6362970000457013", "300");
            // Partial payment: 642,48 − 300,00 leaves 342,48. That rest fills the amount field,
            // disabled, and the second Elo card pays it.
            Assert.Equal("Pagamento realizado com sucesso. Falta pagar R$ 342,48.", Phone.Alerts.Last());
            Assert.Contains("Valor pago até o momento: R$ 300,00", Tela);
            Assert.Contains("Valor que deseja pagar: R$ 342,48  (desativado)", Tela);
            Pagar("7013", "Elo", "6362970000457013");
            Assert.Equal("Pagamento realizado com sucesso. Conta paga!", Phone.Alerts.Last());
            Assert.IsType<Home>(Phone.Page);
            Assert.Contains("Pago", Tela);
            Assert.Contains("COMPROVANTE DE PAGAMENTO", Tela);
        }

        [Fact]
        public void Pagamento_Visa_autenticado_e_confirmado_gera_o_comprovante()
        {
            Cliente();
            EnviarDocumentos("1111");
            Phone.Tap("REALIZAR PAGAMENTO");
            // A Visa payment does not finish at once: it opens an authentication address and
            // leaves the bill on Home with AUTENTICAR PAGAMENTO.
            Pagar("1111", "Visa", "4111111111111111");
            var autenticacao = Phone.Uris.Last();
            Assert.IsType<Home>(Phone.Page);
            Assert.Contains("AUTENTICAR PAGAMENTO", Tela);
            Phone.Tap("CONFIRMAR PAGAMENTO");
            // Confirming before the authentication page has been visited is refused.
            Assert.Equal("O pagamento ainda não foi autenticado.", Phone.Alerts.Last());

            Phone.Tap("AUTENTICAR PAGAMENTO");
            Assert.Equal(autenticacao, Phone.Uris.Last());
            Assert.Contains("autenticado", Navegar(autenticacao));
            // After the authentication page is fetched, the list is refreshed before CONFIRMAR
            // PAGAMENTO succeeds.
            Phone.Refresh("list");
            Phone.Tap("CONFIRMAR PAGAMENTO");
            Assert.Contains("Conta paga!", Phone.Alerts.Last());
            Phone.Tap("COMPROVANTE DE PAGAMENTO");
            Assert.Contains("R$ 642,48", Navegar(Phone.Uris.Last()));
        }

        [Fact]
        public void Meu_perfil_mostra_o_cliente_e_altera_a_senha()
        {
            Cliente();
            // The tab is chosen by its title here; Tab also takes its number.
            Phone.Tab("Meu perfil");
            Assert.Contains("João Da Silva", Tela);
            Assert.Contains("CPF: " + Cpf, Tela);
            Phone.Tap("ALTERAR SENHA");
            Preencher(("textSenhaAntiga", "Segredo1"), ("textNovaSenha", "nova123"), ("textConfirmarSenha", "outra12"));
            Phone.Tap("SALVAR");
            // A mismatched confirmation is shown beside the field, while a wrong old password
            // comes back as an alert.
            Assert.Contains("! As senhas não conferem", Tela);
            // Only the old password and the confirmation are retyped; the new password nova123
            // stays in its field.
            Preencher(("textSenhaAntiga", "errada1"), ("textConfirmarSenha", "nova123"));
            Phone.Tap("SALVAR");
            Assert.Equal("A senha antiga não confere.", Phone.Alerts.Last());
            Phone.Type("textSenhaAntiga", "Segredo1");
            Phone.Tap("SALVAR");
            Assert.Equal("Senha alterada com sucesso.", Phone.Alerts.Last());
            Assert.IsType<Home>(Phone.Page);

            // Reopening the app and logging in with nova123 shows that the change was saved.
            Abrir();
            Entrar("nova123");
            Assert.IsType<Home>(Phone.Page);
        }
    }
}
