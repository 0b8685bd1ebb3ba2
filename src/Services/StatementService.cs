/*
 * Renders two kinds of PDF statement with PdfSharp for the logged-in account. GeneratePdf draws
 * completed transactions (status C or R) with brand and client address blocks, a balance column
 * and contact text, and ends with a separate page holding the error-resolution notice.
 * GenerateScheduledTransactionsPdfStatement draws every scheduled transaction under an embedded
 * logo. The constructor reads the login record and starts three loads that fill the branding,
 * client and address fields; both public methods wait for them before the section helpers read
 * the fields.
 * Each public method moves a vertical cursor down the page, calls helpers that draw at fixed x
 * positions and the y they are given, and opens a new page with its own XGraphics when the next
 * block would pass the page height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SydeVex.Dtos;
using SydeVex.Models;
using SydeVex.Repository;
using PdfSharp.Drawing;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using Xamarin.Forms;

namespace SydeVex.Services
{
    /// <summary>
    /// Draws every block at absolute coordinates in points, with the origin at the top-left of the
    /// page. No helper measures its text, so layout changes mean adjusting the matching cursor
    /// steps in the two public methods.
    /// </summary>
    public class StatementService
    {
        /// <summary>
        /// Created in the constructor and used only by the three loaders below.
        /// </summary>
        private readonly HttpClientBase httpClientBase;
        /// <summary>
        /// Read synchronously from the local database in the constructor; its account_id is used in
        /// the client request, in the completed statement's account line and in the scheduled
        /// statement's account line.
        /// </summary>
        private readonly SaveLoginResponse loginDetails;
        /// <summary>
        /// Assigned only when GetBrandingDataAsync's awaited call completes. The
        /// completed-statement helpers dereference it, so GeneratePdf waits for loading first.
        /// </summary>
        private GetBrandData brandingData;
        /// <summary>
        /// Assigned when GetClientDataAsync completes; holds the first client returned, or null if
        /// the list is empty.
        /// </summary>
        private ClientDetails clientData;
        /// <summary>
        /// Assigned when GetAddressAsync completes; CreateClientAddressSection reads it in both
        /// statements.
        /// </summary>
        private AddressDto address;

        /// <summary>
        /// The three loads, started by the constructor; the public methods await it.
        /// </summary>
        private readonly Task loading;

        /// <summary>
        /// The caller gets control back at the first await that does not finish synchronously. The
        /// field is set later, when the call completes.
        /// </summary>
        private async Task GetBrandingDataAsync()
        {
            brandingData = await httpClientBase.GetBrandData();
        }

        private async Task GetAddressAsync()
        {
            address = await httpClientBase.GetAddress();
        }

        /// <summary>
        /// Requests the client list for the logged-in account id and keeps only the first entry.
        /// FirstOrDefault leaves clientData null when no client is returned.
        /// </summary>
        private async Task GetClientDataAsync()
        {
            var result = await httpClientBase.GetClientDetails(ApiUrl.BaseUrl + $"api/clients/{loginDetails.account_id}");
            clientData = result.FirstOrDefault();
        }

        /// <summary>
        /// Draws a black rule 1 point high from x 20 to x 580, closing the completed table. The
        /// header rule is 2 points high over the same span.
        /// </summary>
        private void CreateTableBottomLine(XGraphics graphics, int cursorLocation)
        {
            var rect = new XRect(20, cursorLocation, 560, 1);

            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 0, 0)), rect);
        }

        /// <summary>
        /// Prints the second brand name, the first address line, and "City, State Zip" as three
        /// 8-point lines stacked 10 points apart, starting at coordY. GeneratePdf calls it at y 50,
        /// so it covers y 50 to 70.
        /// </summary>
        private void CreateCompletedCompanyAddressSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            graphics.DrawString(brandingData.SecondBrandName, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(20, coordY));

            coordY += 10;
            graphics.DrawString(brandingData.Address1, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(20, coordY));

            coordY += 10;
            var finalAddressLine = $"{brandingData.City}, {brandingData.State} {brandingData.Zipcode}";
            graphics.DrawString(finalAddressLine, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(20, coordY));
        }

        /// <summary>
        /// Prints only the fixed "RETURN SERVICE REQUESTED" line at x 20; the date is drawn by
        /// CreateCompletedDateSection.
        /// </summary>
        private void CreateCompletedReturnServiceSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 10, XFontStyle.Regular);
            graphics.DrawString("RETURN SERVICE REQUESTED", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(20, coordY));
        }

        /// <summary>
        /// Prints today's local date at x 20, using a full month name, a two-digit day and a
        /// four-digit year in the current culture.
        /// </summary>
        private void CreateCompletedDateSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            var monthDayYear = DateTime.Now.ToString("MMMM dd, yyyy");
            graphics.DrawString(monthDayYear, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(20, coordY));
        }

        /// <summary>
        /// Lays out the three-paragraph notice in white-filled boxes 540 wide, wrapped with
        /// XTextFormatter. The first box is placed at y 50 whatever coordY is, while the second and
        /// third boxes are offset from coordY. GeneratePdf passes 50 on a new page, so the boxes
        /// start at y 50, 85 and 145.
        /// </summary>
        private void CreateCompletedErrorsResolutionProcedureSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            // This fixed y, not coordY, positions the first paragraph's box.
            double location = 50;
            var descriptionRect = new XRect(20, location, 540, 130);
            var formatter = new XTextFormatter(graphics);
            
            // White rectangle
            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255)), descriptionRect);

            formatter.DrawString(
                "Error Resolution Procedures: In case of errors or questions about transactions involving your Account, call or write customer service no later than sixty days after the transaction in question has been reflected on your monthly statement. Please provide the following information:",
                font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), descriptionRect,
                XStringFormats.TopLeft);

            // Moves 35 points down, so with coordY 50 the bullet list starts at y 85 and x 30,
            // indented 10 points from the other paragraphs.
            coordY += 35;
            // Separates the bullets with Environment.NewLine so that XTextFormatter starts each
            // one on its own line; the remaining lines wrap within the 540-point width.
            var secondParagraph =
                $"• Your name and Account number.{Environment.NewLine}• Date and amount of the transaction.{Environment.NewLine}• Type of transaction and description of the suspected error. Please explain as clearly as possible why you believe there is an error or " +
                $"      why you need additional information.{Environment.NewLine}• Dollar amount of the suspected error.";
            var secondDescriptionRect = new XRect(30, coordY, 540, 280);

            // White rectangle
            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255)), secondDescriptionRect);

            formatter.DrawString(
                secondParagraph,
                font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), secondDescriptionRect,
                XStringFormats.TopLeft);

            // With coordY 85 this puts the closing paragraph at y 145, 60 points below the start
            // of the bullet list.
            coordY += 60;
            var thirdDescriptionRect = new XRect(20, coordY, 540, 220);

            // White rectangle
            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255)), thirdDescriptionRect);

            formatter.DrawString(
                "If you provide this information orally, you may also be required to provide it in writing within ten business days. You will be told of the results of the investigation of the suspected error within ten business days after you submit the information" +
                " and any error will be promptly corrected. However, if more time is required to investigate the suspected error, it may take up to an additional thirty days to complete the investigation. If it is determined that there is no error, you will be provided with a written explanation within three business" +
                " days of such determination; and you may ask for and receive copies of the documents used in making any such determination.",
                font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), thirdDescriptionRect,
                XStringFormats.TopLeft);
        }

        /// <summary>
        /// Prints the pointer to the error-resolution page at x 165. GeneratePdf always follows it
        /// by adding a final page that holds that notice.
        /// </summary>
        private void CreateCompletedSeeLastPageSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            graphics.DrawString("Please see the last page for Error Resolution Procedure", font,
                new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(165, coordY));
        }

        /// <summary>
        /// Wraps the contact and pending-balance paragraph inside a white box 540 by 140 at coordY.
        /// GeneratePdf advances only 60 points after it, so the box's lower area can overlap the
        /// next line if the text runs long.
        /// </summary>
        private void CreateCompletedQuestionsSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            var descriptionRect = new XRect(20, coordY, 540, 140);
            var formatter = new XTextFormatter(graphics);

            // White rectangle
            graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255)), descriptionRect);

            formatter.DrawString(
                "If you have any questions or need assistance you may contact us at the phone number referenced above or by email, customersupport@mail.example. Please note that the above account balance may not be the actual balance of your account due to pending transactions not yet processed.",
                font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), descriptionRect,
                XStringFormats.TopLeft);
        }

        /// <summary>
        /// Writes the brand's address as one line at x 30 and the brand's SecondAddress at x 340.
        /// These sit under the two headers that
        /// CreateCompletedCorrespondenceAndPaymentHeadersSection draws 10 points higher.
        /// </summary>
        private void CreateCompletedCorrespondenceAndPaymentAddressesSection(XGraphics graphics, string fontName,
            int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            var addressSection = $"{brandingData.Address1} {brandingData.City}, {brandingData.State} {brandingData.Zipcode}";

            graphics.DrawString(addressSection, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(30, coordY));
            graphics.DrawString(brandingData.SecondAddress, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(340, coordY));
        }

        /// <summary>
        /// Bold headers at x 70 and x 380, each indented 40 points from the address text drawn
        /// beneath it.
        /// </summary>
        private void CreateCompletedCorrespondenceAndPaymentHeadersSection(XGraphics graphics, string fontName,
            int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Bold);
            graphics.DrawString("Correspondence Address", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(70, coordY));
            graphics.DrawString("Payment Address", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(380, coordY));
        }

        /// <summary>
        /// Centred by a fixed x of 220 rather than by measuring the text.
        /// </summary>
        private void CreateCompletedAccountInquiriesSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 9, XFontStyle.Regular);
            graphics.DrawString("Account Inquiries 1-800-555-0100", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(220, coordY));
        }

        /// <summary>
        /// Draws one completed row in 8-point text. Date is at x 20, description at 130, type at
        /// 280, amount at 400 and balance at 510; no text is clipped, so a long description can run
        /// into the next column.
        /// </summary>
        private void CreateCompletedTableBodySection(XGraphics graphics, string fontName, int coordY,
            CompletedClientTransactionModel model)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            var x = 20;
            graphics.DrawString(model.TransactionDate, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 110;
            graphics.DrawString(model.Description, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 150;
            graphics.DrawString(model.TypeDesc, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 120;
            // Rows whose AsciiType is Fee or Payment show a negative amount built from SortableAmount
            // with the "n" format, for example 1234.5 gives "-$1,234.50" under an en-US culture.
            // Every other type prints the preformatted Amount string unchanged.
            var amount = model.AsciiType == (int)TransactionType.Fee || model.AsciiType == (int)TransactionType.Payment ? $"-${model.SortableAmount:n}" : model.Amount;
            graphics.DrawString(amount, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 110;
            // A null Balance prints as empty text rather than being passed to DrawString as null.
            var finalBalance = model.Balance ?? "";
            graphics.DrawString($"{finalBalance}", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));
        }

        /// <summary>
        /// Draws one scheduled row at x 20, 100, 180, 280, 420 and 480. These offsets match
        /// CreateScheduledTableHeadersSection exactly, so the two must be changed together.
        /// </summary>
        private void CreateScheduledTableBodySection(XGraphics graphics, string fontName, int coordY,
            ScheduledClientTransactionModel model)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            var x = 20;
            graphics.DrawString(model.TransactionDate, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 80;
            graphics.DrawString(model.Amount, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 80;
            // The comparison upper-cases the type, so "draft", "Draft" and "DRAFT" all display as
            // "Deposit"; any other value is shown as stored.
            var transactionType = model.TypeDescription.ToUpper() == "DRAFT" ? "Deposit" : model.TypeDescription;
            graphics.DrawString($"{transactionType}", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 100;
            // Null or empty payee names and memos both become an empty string before drawing.
            var payeeName = string.IsNullOrEmpty(model.PayeeName) ? "" : model.PayeeName;
            graphics.DrawString($"{payeeName}", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 140;
            graphics.DrawString(model.Status, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 60;
            var memo = string.IsNullOrEmpty(model.Memo) ? "" : model.Memo;
            graphics.DrawString($"{memo}", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));
        }

        /// <summary>
        /// Create a line that separates the table header from the rest of the table.
        /// </summary>
        private void CreateTableHeaderLineSection(XGraphics graphics, int coordY)
        {
            var black = XColor.FromArgb(0, 0, 0);
            var rect = new XRect(20, coordY, 560, 2);

            graphics.DrawRectangle(new XSolidBrush(black), rect);
        }

        /// <summary>
        /// Header x positions are 20, 130, 270, 390 and 510; the body rows use different offsets
        /// for the type and amount columns.
        /// </summary>
        private void CreateCompletedTableHeadersSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Bold);
            var x = 20;
            graphics.DrawString("DATE", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 110;
            graphics.DrawString("DESCRIPTION", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 140;
            graphics.DrawString("TYPE", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 120;
            graphics.DrawString("AMOUNT", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 120;
            graphics.DrawString("BALANCE", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));
        }

        /// <summary>
        /// Uses the same x offsets as CreateScheduledTableBodySection.
        /// GenerateScheduledTransactionsPdfStatement also calls it again at the top of each
        /// continuation page.
        /// </summary>
        private void CreateScheduledTableHeadersSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Bold);
            var x = 20;
            graphics.DrawString("DATE", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 80;
            graphics.DrawString("AMOUNT", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 80;
            graphics.DrawString("TRANSACTION TYPE", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));

            x += 100;
            graphics.DrawString("PAYEE NAME", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 140;
            graphics.DrawString("STATUS", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 60;
            graphics.DrawString("MEMO", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));
        }

        private void CreateCompletedTableTitleSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 12, XFontStyle.Bold);
            var title = "Account Activity Statement (This Is Not A Bill)".ToUpper();
            graphics.DrawString(title, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(130, coordY));
        }

        /// <summary>
        /// Approximates centring by starting 90 points left of the page's midpoint. On a
        /// 595-point-wide page the title starts at x 207.5.
        /// </summary>
        private void CreateScheduledTableTitleSection(XGraphics graphics, string fontName, int coordY,
            XUnit pageWidth)
        {
            var font = new XFont(fontName, 12, XFontStyle.Bold);
            var title = "Scheduled Transactions".ToUpper();
            var xMiddle = (double)pageWidth / 2;
            graphics.DrawString(title, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(xMiddle - 90, coordY));
        }

        private void CreateClientAddressSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            // clientData is null when the client lookup returned no client.
            var clientFullName = $"{clientData?.FirstName} {clientData?.LastName}";
            var clientCity = $"{address.City}, {address.State} {address.Zipcode}";

            graphics.DrawString(clientFullName, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(20, coordY));

            coordY += 10;
            graphics.DrawString(address.Line1, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(20, coordY));

            coordY += 10;
            if (!string.IsNullOrEmpty(address.Line2))
            {
                graphics.DrawString(address.Line2, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                    new XPoint(20, coordY));

                coordY += 10;
            }

            graphics.DrawString(clientCity, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(20, coordY));
        }

        /// <summary>
        /// Brand name in 14-point bold at x 325, with the account number 12 points below it in
        /// 10-point bold.
        /// </summary>
        private void CreateCompletedAccountSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 14, XFontStyle.Bold);
            var subfont = new XFont(fontName, 10, XFontStyle.Bold);

            graphics.DrawString(brandingData.SecondBrandName, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(325, coordY));

            coordY += 12;
            graphics.DrawString($"Account#: {loginDetails.account_id}", subfont, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(325, coordY));
        }

        /// <summary>
        /// The date is printed at x 430. The "Account:" label sits at x 400 and the account id
        /// follows 33 points to its right, so the id lines up with the date above it.
        /// </summary>
        private void CreateScheduledAccountSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            var subfont = new XFont(fontName, 9, XFontStyle.Bold);
            var monthDayYear = DateTime.Now.ToString("MMMM dd, yyyy");
            var x = 400;

            graphics.DrawString(monthDayYear, font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(430, coordY));

            coordY += 10;
            graphics.DrawString("Account:", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(x, coordY));

            x += 33;
            graphics.DrawString(loginDetails.account_id, subfont, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(x, coordY));
        }

        /// <summary>
        /// Loads "&lt;assembly name&gt;.header.png" as an embedded resource from the assembly
        /// containing App and draws it at (20, 30), scaled to 102 by 59 points. The using block
        /// disposes the stream once the image has been drawn.
        /// </summary>
        private void CreateCompanyLogoSection(XGraphics graphics)
        {
            var executingAssembly = typeof(App).GetTypeInfo().Assembly;
            var assemblyName = executingAssembly.GetName().Name;

            using (var imageStream = executingAssembly.GetManifestResourceStream($"{assemblyName}.header.png"))
            {
                var image = XImage.FromStream(imageStream);
                graphics.DrawImage(image, 20, 30, 102, 59);
            }
        }

        private void CreateScheduledInCaseOfSection(XGraphics graphics, string fontName, int coordY)
        {
            var font = new XFont(fontName, 8, XFontStyle.Regular);
            var subfont = new XFont(fontName, 12, XFontStyle.Bold);

            var black = XColor.FromArgb(0, 0, 0);
            var rect = new XRect(20, coordY, 560, 2);

            graphics.DrawRectangle(new XSolidBrush(black), rect);
            coordY += 30;

            graphics.DrawString("IN CASE OF ERRORS OR QUESTIONS ABOUT YOUR SCHEDULED ACCOUNT ACTIVITY:", subfont,
                new XSolidBrush(XColor.FromArgb(0, 0, 0)), new XPoint(40, coordY));

            coordY += 15;
            graphics.DrawString("Call us at 1-800-555-0100", font, new XSolidBrush(XColor.FromArgb(0, 0, 0)),
                new XPoint(250, coordY));

            coordY += 15;
            var rect1 = new XRect(20, coordY, 560, 2);

            graphics.DrawRectangle(new XSolidBrush(black), rect1);
        }

        /// <summary>
        /// The three loads start in this order and are not awaited here, so the fields they fill
        /// are set whenever each call completes.
        /// </summary>
        public StatementService()
        {
            httpClientBase = new HttpClientBase();
            loginDetails = App.Database.GetLoginUser();
            loading = Task.WhenAll(GetBrandingDataAsync(), GetClientDataAsync(), GetAddressAsync());
        }

        /// <summary>
        /// Keeps only rows whose status is C or R, compared case-insensitively, and sorts them by
        /// TransactionDateTotalMs. It then draws the header blocks, the rows and the trailing
        /// sections, adding pages as the cursor nears the bottom. The last page always holds only
        /// the error-resolution notice.
        /// </summary>
        public async Task<PdfDocument> GeneratePdf(List<CompletedClientTransactionModel> models)
        {
            await loading;
            var systemHelper = DependencyService.Get<DependencyInterface.ISystemHelper>();
            var document = new PdfDocument();
            var page = document.AddPage();
            var graphics = XGraphics.FromPdfPage(page);
            var fontName = systemHelper.GetDefaultSystemFont();
            var coordY = 50;
            // ToUpper lets lower-case "c" and "r" match as well.
            var filteredTransactionModels = models.Where(model =>
                model.Status.ToUpper() == "C" || model.Status.ToUpper() == "R").ToList();
            filteredTransactionModels = filteredTransactionModels
                .OrderBy(transaction => transaction.TransactionDateTotalMs).ToList();

            // The cursor steps that follow place the header blocks at y 50, 80, 105, 130, 160, 245
            // (title), 275 (column headers) and 280 (rule), so the first row is drawn at y 290.
            CreateCompletedCompanyAddressSection(graphics, fontName, coordY);

            coordY += 30;
            CreateCompletedAccountSection(graphics, fontName, coordY);

            coordY += 25;
            CreateCompletedReturnServiceSection(graphics, fontName, coordY);

            coordY += 25;
            CreateCompletedDateSection(graphics, fontName, coordY);

            coordY += 30;
            CreateClientAddressSection(graphics, fontName, coordY);

            coordY += 85;
            CreateCompletedTableTitleSection(graphics, fontName, coordY);

            coordY += 30;
            CreateCompletedTableHeadersSection(graphics, fontName, coordY);

            coordY += 5;
            CreateTableHeaderLineSection(graphics, coordY);

            coordY += 10;
            var graphicsList = new List<XGraphics> { graphics };

            // A page was added above, so PageCount is at least 1 and this resolves to that first
            // page.
            PdfPage lastPage = document.PageCount > 0 ? document.Pages[document.PageCount - 1] : page;
            XGraphics lastGraphic = graphicsList.Last();

            for (int i = 0; i < filteredTransactionModels.Count; i++)
            {
                // Starts a new page before a row if the cursor plus 25 points would exceed the
                // page height. On an 842-point page, rows at 290 + 23k fit while y is at most 817,
                // which gives 23 rows on the first page and 34 on each continuation page starting
                // at y 50. Continuation pages here get no column headers.
                var validationSectionCoordinates = coordY + 25; // Next section coordinates check

                if (validationSectionCoordinates > lastPage.Height)
                {
                    var newPage = document.AddPage();
                    var newGraphic = XGraphics.FromPdfPage(newPage);
                    graphicsList.Add(newGraphic);
                    lastPage = newPage;
                    lastGraphic = newGraphic;
                    coordY = 50;
                }

                CreateCompletedTableBodySection(lastGraphic, fontName, coordY, filteredTransactionModels[i]);
                coordY += 23;
            }

            // Each trailing block has its own look-ahead margin: 15 for the bottom rule, 50 for
            // the inquiries and address lines, 70 for the questions box and 10 for the pointer
            // line. If a block would not fit, it moves to a fresh page starting at y 50.
            if (coordY + 15 > lastPage.Height)
            {
                graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
                lastPage = document.Pages[document.PageCount - 1];
                lastGraphic = graphicsList.Last();
                coordY = 50;
            }

            CreateTableBottomLine(lastGraphic, coordY);

            // The inquiries line, the address headers and the addresses are drawn 13, 23 and 33
            // points below the bottom rule.
            coordY += 13;
            if (coordY + 50 > lastPage.Height)
            {
                graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
                lastPage = document.Pages[document.PageCount - 1];
                lastGraphic = graphicsList.Last();
                coordY = 50;
            }

            CreateCompletedAccountInquiriesSection(lastGraphic, fontName, coordY);

            coordY += 10;
            CreateCompletedCorrespondenceAndPaymentHeadersSection(lastGraphic, fontName, coordY);

            coordY += 10;
            CreateCompletedCorrespondenceAndPaymentAddressesSection(lastGraphic, fontName, coordY);

            coordY += 14;
            if (coordY + 70 > lastPage.Height)
            {
                graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
                lastPage = document.Pages[document.PageCount - 1];
                lastGraphic = graphicsList.Last();
                coordY = 50;
            }

            CreateCompletedQuestionsSection(lastGraphic, fontName, coordY);

            coordY += 60;
            if (coordY + 10 > lastPage.Height)
            {
                graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
                lastPage = document.Pages[document.PageCount - 1];
                lastGraphic = graphicsList.Last();
                coordY = 50;
            }

            CreateCompletedSeeLastPageSection(lastGraphic, fontName, coordY);

            // A page is added here unconditionally, so the error-resolution notice always stands
            // alone on the final page that CreateCompletedSeeLastPageSection points to.
            graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
            lastPage = document.Pages[document.PageCount - 1];
            lastGraphic = graphicsList.Last();
            coordY = 50;
            CreateCompletedErrorsResolutionProcedureSection(lastGraphic, fontName, coordY);

            return document;
        }

        /// <summary>
        /// Sorts every scheduled transaction by TransactionDateTotalMs without filtering by status
        /// and draws them below the logo, the account block and the client address. Each
        /// continuation page repeats the column headers, and the closing notice is added after the
        /// last row.
        /// </summary>
        public async Task<PdfDocument> GenerateScheduledTransactionsPdfStatement(
            List<ScheduledClientTransactionModel> models)
        {
            await loading;
            var systemHelper = DependencyService.Get<DependencyInterface.ISystemHelper>();
            var document = new PdfDocument();
            var page = document.AddPage();
            var graphics = XGraphics.FromPdfPage(page);
            var pageWidth = page.Width;
            var fontName = systemHelper.GetDefaultSystemFont();
            // The cursor starts at 0 because the logo is drawn at its own fixed position. The
            // later steps put the account block at y 100, the client address at 120, the title at
            // 220, the headers at 250, the rule at 255 and the first row at 265.
            var coordY = 0;

            var orderedTransactionModels = models
                .OrderBy(transaction => transaction.TransactionDateTotalMs).ToList();

            CreateCompanyLogoSection(graphics);

            coordY += 100;
            CreateScheduledAccountSection(graphics, fontName, coordY);

            coordY += 20;
            CreateClientAddressSection(graphics, fontName, coordY);

            coordY += 100;
            CreateScheduledTableTitleSection(graphics, fontName, coordY, pageWidth);

            coordY += 30;
            CreateScheduledTableHeadersSection(graphics, fontName, coordY);

            coordY += 5;
            CreateTableHeaderLineSection(graphics, coordY);

            coordY += 10;
            var graphicsList = new List<XGraphics> { graphics };

            PdfPage lastPage = document.PageCount > 0 ? document.Pages[document.PageCount - 1] : page;
            XGraphics lastGraphic = graphicsList.Last();

            for (int i = 0; i < orderedTransactionModels.Count; i++)
            {
                var validationSectionCoordinates = coordY + 25; // Next section coordinates check

                // Uses the same 25-point look-ahead as the completed statement, but the new page
                // redraws the headers at y 50 and the rule at 55, so rows resume at y 65.
                if (validationSectionCoordinates > lastPage.Height)
                {
                    var newPage = document.AddPage();
                    var newGraphic = XGraphics.FromPdfPage(newPage);
                    graphicsList.Add(newGraphic);
                    lastPage = newPage;
                    lastGraphic = newGraphic;
                    coordY = 50;

                    CreateScheduledTableHeadersSection(lastGraphic, fontName, coordY);

                    coordY += 5;
                    CreateTableHeaderLineSection(lastGraphic, coordY);

                    coordY += 10;
                }

                CreateScheduledTableBodySection(lastGraphic, fontName, coordY, orderedTransactionModels[i]);
                coordY += 23;
            }

            // The notice starts 10 points below the slot after the last row, on a new page when
            // its 62 points would pass the page height.
            coordY += 10;
            if (coordY + 62 > lastPage.Height)
            {
                graphicsList.Add(XGraphics.FromPdfPage(document.AddPage()));
                lastPage = document.Pages[document.PageCount - 1];
                lastGraphic = graphicsList.Last();
                coordY = 50;
            }
            CreateScheduledInCaseOfSection(lastGraphic, fontName, coordY);

            return document;
        }
    }
}
