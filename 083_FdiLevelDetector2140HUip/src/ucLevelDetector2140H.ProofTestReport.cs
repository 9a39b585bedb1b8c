/*
 * Builds a proof-test report for the level detector as a multi-page PDF, using the values
 * currently shown in the control's labels, text boxes and check boxes, and then lets the user save
 * it. SaveProofTestReport sets the page count from whether the model text contains "SIS", creates
 * every page and its XGraphics up front, and loads images embedded in the assembly. It then draws
 * each page at fixed coordinates with PdfSharpCore, and uses MigraDoc only to wrap the free-text
 * note. The layout branches on primary_variable_code being "0", on currOutMode being "Custom", and
 * on the SIS test. Saving goes through a dialog and refuses any path where a file already exists.
 * A successful save sets the shared isReportSaved and execStepNo fields. The method reads WPF
 * controls and shows a modal dialog, so it runs on the control's UI thread.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Fdi.Dtm.Ui;
using Fdi.Dtm;

using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using System.Windows.Media;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Microsoft.Win32;
using Exception = System.Exception;


namespace Fdi.LevelDetector2140HUip
{
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {

        /// <summary>
        /// Produces the report in one pass: it fixes the page count, creates all pages, fills them
        /// in index order, then asks for a target file. Nothing reaches disk unless the user
        /// confirms a file name that does not yet exist; otherwise the in-memory document is
        /// dropped when the method returns. Almost every printed string comes from a control's
        /// Content.ToString(), so a label whose Content is null throws before any dialog appears.
        /// </summary>
        private void SaveProofTestReport()
        {
            //Create a new PDF document
            int pages = 0;
            // Contains is a case-sensitive ordinal match, so only model text holding the exact
            // capitals SIS gives four pages; any other text, including an empty box, gives five.
            // The fifth page is filled further down under the same test, so the count and that
            // drawing must stay in step.
            if (!modelTypeAndTemp.Text.Contains("SIS"))
                pages = 5;
            else
                pages = 4;  
            // The document keeps pages in the order AddPage is called, and that order becomes the
            // page order of the saved file.
            PdfDocument document = new PdfDocument();
            // Pages and graphics contexts are parallel arrays: page_gfx[i] draws on Page_Nb[i],
            // and index i is page i+1 of the PDF.
            PdfPage[] Page_Nb = new PdfPage[pages];
            XGraphics[] page_gfx = new XGraphics[pages];
            // Create a empty page
            for (int i = 0; i < Page_Nb.Length; i++)
            {
                // Every page is created before any drawing, so the page order in the file does not
                // depend on the order in which pages are filled later.
                Page_Nb[i] = document.AddPage();
                // One XGraphics per page stays open for the whole method, which lets later code
                // draw on any page by index.
                page_gfx[i] = XGraphics.FromPdfPage(Page_Nb[i]);
            }
            //Brush colors for index page.
            XBrush brushTitle = new XSolidBrush(XColor.FromArgb(255, 27, 60, 121));
            // Both brushes are opaque (alpha 255). brushTitle is reused for headings, for the
            // values laid over the sequence chart and as the footer argument for pages two to
            // five, while brushSubTitle is used only for the subtitle on the cover.
            XBrush brushSubTitle = new XSolidBrush(XColor.FromArgb(255, 196, 192, 188));
            //Fonts
            XFont ArialTitle = new XFont("Arial", 15, XFontStyle.Bold);
            // Sizes are in points: 15 bold for page titles, 13 bold for group headings, 11 for
            // label/value rows and 9 for the values laid over the sequence chart.
            XFont Arial_subTitle = new XFont("Arial", 13, XFontStyle.Bold);
            XFont fontArial = new XFont("Arial", 11);
            XFont fontArial_minor = new XFont("Arial", 9);
            // This font is used only to draw the two check-box glyphs beside the passed and failed
            // captions.
            XFont fontWindings = new XFont("WingDings", 11, XFontStyle.Regular);

            // Three resources embedded in this assembly are read: a logo for the cover footer, a
            // device picture chosen by the SIS test and a sequence chart chosen by
            // primary_variable_code. GetManifestResourceStream returns null, rather than throwing,
            // when no resource has the given name.
            Stream VelledexImg = null;
            var assembly = Assembly.GetExecutingAssembly();
            // The logo resource is the same for every model; only the device picture and the chart
            // vary.
            var resourceStream = assembly.GetManifestResourceStream("Fdi.LevelDetector2140HUip.Velledex_PTR.png");
            //Check if the image is a SIS one.
            if (!modelTypeAndTemp.Text.Contains("SIS"))
                VelledexImg = assembly.GetManifestResourceStream("Fdi.LevelDetector2140HUip.2140_device_PTR.gif");
            else
                VelledexImg = assembly.GetManifestResourceStream("Fdi.LevelDetector2140HUip.2140_device_sil_PTR.gif");

            // The chart and several layouts below branch on the same test of
            // primary_variable_code, so the chart printed always belongs to the same layout as the
            // rows around it.
            Stream TestSeqImg = null;
            // The comparison with "0" is exact text equality: "00", " 0" or an empty box all
            // select the second chart and, further down, the shorter layouts.
            if (primary_variable_code.Text.Equals("0"))
                TestSeqImg = assembly.GetManifestResourceStream("Fdi.LevelDetector2140HUip.Proof_Test_Curve_Output_State_PTR.png");
            else
                TestSeqImg = assembly.GetManifestResourceStream("Fdi.LevelDetector2140HUip.Proof_Test_Curve_Non_Output_State_PTR.png");
            
            //Making the documents image
            XImage logoVelledex = XImage.FromStream(() => resourceStream);
            // FromStream takes a factory; each lambda returns the stream opened above, so the
            // image reads from that already-open resource stream instead of opening the resource
            // again.
            XImage deviceImg = XImage.FromStream(() => VelledexImg);
            XImage TestSeqImage = XImage.FromStream(() => TestSeqImg);

            //set header and footer using the appropriate XGraphic
            setPageHeader(page_gfx[0]);
            // The cover title joins the device tag text and the report title label with " | ". For
            // example, a tag TANK-1 and a title label X give "TANK-1 | X".
            page_gfx[0].DrawString(tag.Text + " | " + lblProofTestReportTitleValue.Content.ToString(), ArialTitle, brushTitle, 50, 90);
            page_gfx[0].DrawString(lblProofTestReport.Content.ToString(), Arial_subTitle, brushSubTitle, 50, 115);
            // The device picture is scaled into a 111 by 329 point box whose left edge is at x
            // 255, whatever the source image's own size or aspect ratio.
            page_gfx[0].DrawImage(deviceImg, 255, 200, 111, 329);
            // Only the cover uses the footer overload that takes the logo image; the later pages
            // use the overload that takes a brush and a page number.
            setPageFooter(page_gfx[0], logoVelledex);

            // The second page holds device information, then status, then verification results and
            // the operator note. Every row puts the label at x 50 and its value at x 300, and rows
            // step down 25 points.
            setPageHeader(page_gfx[1]);
            page_gfx[1].DrawString(lblProofTestReportDeviceInformation.Content.ToString(), ArialTitle, brushTitle, 50, 100);

            // Labels get the band from x 50 to x 300. DrawString neither wraps nor clips, so a
            // label wider than about 250 points runs into its value.
            page_gfx[1].DrawString(lblParameterName_DeviceTag_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 125);
            page_gfx[1].DrawString(lblParameterValue_DeviceTag_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 125);
            page_gfx[1].DrawString(lblParameterName_modelTypeAndTemp_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 150);
            page_gfx[1].DrawString(lblParameterValue_modelTypeAndTemp_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 150);
            page_gfx[1].DrawString(lblParameterName_final_assembly_number_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 175);
            page_gfx[1].DrawString(lblParameterValue_final_assembly_number_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 175);
            page_gfx[1].DrawString(lblParameterName_date_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 200);
            page_gfx[1].DrawString(lblParameterValue_date_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 200);
            page_gfx[1].DrawString(lblParameterName_descriptor_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 225);
            page_gfx[1].DrawString(lblParameterValue_descriptor_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 225);
            page_gfx[1].DrawString(lblParameterName_message_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 250);
            page_gfx[1].DrawString(lblParameterValue_message_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 250);
            page_gfx[1].DrawString(lblParameterName_hardware_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 275);
            page_gfx[1].DrawString(lblParameterValue_hardware_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 275);
            page_gfx[1].DrawString(lblParameterName_transmitter_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 300);
            page_gfx[1].DrawString(lblParameterValue_transmitter_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 300);
            page_gfx[1].DrawString(lblParameterName_universal_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 325);
            page_gfx[1].DrawString(lblParameterValue_universal_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 325);
            page_gfx[1].DrawString(lblParameterName_uip_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 350);
            page_gfx[1].DrawString(lblParameterValue_uip_revision_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 350);
            // The status heading continues the 25 point step after the last information row, at y
            // 375.
            page_gfx[1].DrawString(lblProofTestReportDeviceStatus.Content.ToString(), ArialTitle, brushTitle, 50, 375);

            // The "0" layout adds a current output operating mode row ahead of sensor state, so
            // every later row on this page sits 25 points lower than in the else branch. For
            // example, overall results is at y 600 here and at 575 there, while the note label is
            // at 700 in both.
            if (primary_variable_code.Text.Equals("0"))
            {
                page_gfx[1].DrawString(lblParameterName_currOutOpMode_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 400);
                page_gfx[1].DrawString(lblParameterValue_currOutOpMode_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 400);
                page_gfx[1].DrawString(lblParameterName_sensorState_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 425);
                page_gfx[1].DrawString(lblParameterValue_sensorState_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 425);
                page_gfx[1].DrawString(lblParameterName_sensorStatus_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 450);
                page_gfx[1].DrawString(lblParameterValue_sensorStatus_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 450);
                page_gfx[1].DrawString(lblParameterName_polling_address_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 475);
                page_gfx[1].DrawString(lblParameterValue_polling_address_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 475);
                page_gfx[1].DrawString(lblParameterName_loopCurrent_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 500);
                page_gfx[1].DrawString(lblParameterValue_loopCurrent_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 500);
                page_gfx[1].DrawString(lblProofTestReportVerificationResults.Content.ToString(), ArialTitle, brushTitle, 50, 525);
                page_gfx[1].DrawString(lblParameterName_deviceVerification_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 550);
                page_gfx[1].DrawString(lblParameterValue_deviceVerification_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 550);
                page_gfx[1].DrawString(lblParameterName_dateTime_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 575);
                page_gfx[1].DrawString(lblParameterValue_dateTime_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 575);
                // The overall result row has no value label; its value is the pair of
                // passed/failed check boxes drawn next.
                page_gfx[1].DrawString(lblParameterName_overall_results_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 600);

                // IsChecked is a nullable bool, and Equals(true) holds only for a checked box. An
                // unchecked or indeterminate (null) box draws the other glyph.
                if (chkParameterValue_passed_PTR.IsChecked.Equals(true))
                {
                    // These one-character strings are drawn in the Wingdings font 10 points left
                    // of the caption, which starts at x 310.
                    page_gfx[1].DrawString("þ", fontWindings, XBrushes.Black, 300, 600);
                }
                else
                {
                    page_gfx[1].DrawString("o", fontWindings, XBrushes.Black, 300, 600);
                }
                // The caption comes from the check box's own Content, so the report uses the same
                // wording as the screen.
                page_gfx[1].DrawString(chkParameterValue_passed_PTR.Content.ToString(), fontArial, XBrushes.Black, 310, 600);

                // Passed and failed are drawn independently of each other, so the report shows
                // whatever combination of ticks the two boxes hold: both, one or neither.
                if (chkParameterValue_failed_PTR.IsChecked.Equals(true))
                {
                    page_gfx[1].DrawString("þ", fontWindings, XBrushes.Black, 375, 600);
                }
                else
                {
                    page_gfx[1].DrawString("o", fontWindings, XBrushes.Black, 375, 600);
                }
                page_gfx[1].DrawString(chkParameterValue_failed_PTR.Content.ToString(), fontArial, XBrushes.Black, 385, 600);

                // Substring(1) drops the first character of the performed-by label before
                // printing. A label whose Content is an empty string throws
                // ArgumentOutOfRangeException here.
                page_gfx[1].DrawString(lblParameterName_performedBy_PTR.Content.ToString().Substring(1), fontArial, XBrushes.Black, 50, 625);
                // The performed-by value comes from an editable text box, so an empty box prints
                // nothing at x 300.
                page_gfx[1].DrawString(txtParameterValue_performedBy_PTR.Text, fontArial, XBrushes.Black, 300, 625);
                // The signature label sits 50 points below the performed-by row instead of the
                // usual 25.
                page_gfx[1].DrawString(lblParameterSign_performedBy_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 675);
                page_gfx[1].DrawString(lblParameterName_note_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 700);
                // The note is free text of any length, and DrawString draws only a single line. So
                // the note is laid out through a separate MigraDoc document holding one justified
                // paragraph, and only that paragraph is rendered onto this page's XGraphics.
                Document MigraDocNote = new Document();
                Section section_MigraDocNote = MigraDocNote.AddSection();
                Paragraph paragraph_MigraDocNote = section_MigraDocNote.AddParagraph();
                paragraph_MigraDocNote.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Justify;
                paragraph_MigraDocNote.Format.Font.Name = "Arial";
                paragraph_MigraDocNote.Format.Font.Size = 11;
                // Colors is fully qualified because System.Windows.Media, imported above, also
                // defines a Colors class.
                paragraph_MigraDocNote.Format.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Black;
                paragraph_MigraDocNote.AddText(txtParameterValue_note_PTR.Text);
                DocumentRenderer docRendererMigraDocNote = new DocumentRenderer(MigraDocNote);
                // PrepareDocument lays out the document that RenderObject draws from, so it has to
                // run first.
                docRendererMigraDocNote.PrepareDocument();
                // The paragraph starts at (300, 700) with a width of 260 points, so a long note
                // wraps between x 300 and x 560 and grows downward from y 700 by as many lines as
                // the text needs.
                docRendererMigraDocNote.RenderObject(page_gfx[1], XUnit.FromPoint(300), XUnit.FromPoint(700), XUnit.FromPoint(260), paragraph_MigraDocNote);
            }
            else
            {
                // This branch uses the same rows as the "0" branch minus the current output
                // operating mode, so it starts with sensor state at y 400.
                page_gfx[1].DrawString(lblParameterName_sensorState_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 400);
                page_gfx[1].DrawString(lblParameterValue_sensorState_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 400);
                page_gfx[1].DrawString(lblParameterName_sensorStatus_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 425);
                page_gfx[1].DrawString(lblParameterValue_sensorStatus_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 425);
                page_gfx[1].DrawString(lblParameterName_polling_address_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 450);
                page_gfx[1].DrawString(lblParameterValue_polling_address_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 450);
                page_gfx[1].DrawString(lblParameterName_loopCurrent_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 475);
                page_gfx[1].DrawString(lblParameterValue_loopCurrent_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 475);
                page_gfx[1].DrawString(lblProofTestReportVerificationResults.Content.ToString(), ArialTitle, brushTitle, 50, 500);
                page_gfx[1].DrawString(lblParameterName_deviceVerification_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 525);
                page_gfx[1].DrawString(lblParameterValue_deviceVerification_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 525);
                page_gfx[1].DrawString(lblParameterName_dateTime_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 550);
                page_gfx[1].DrawString(lblParameterValue_dateTime_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 550);
                page_gfx[1].DrawString(lblParameterName_overall_results_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 575);

                if (chkParameterValue_passed_PTR.IsChecked.Equals(true))
                {
                    page_gfx[1].DrawString("þ", fontWindings, XBrushes.Black, 300, 575);
                }
                else
                {
                    page_gfx[1].DrawString("o", fontWindings, XBrushes.Black, 300, 575);
                }
                page_gfx[1].DrawString(chkParameterValue_passed_PTR.Content.ToString(), fontArial, XBrushes.Black, 310, 575);

                if (chkParameterValue_failed_PTR.IsChecked.Equals(true))
                {
                    page_gfx[1].DrawString("þ", fontWindings, XBrushes.Black, 375, 575);
                }
                else
                {
                    page_gfx[1].DrawString("o", fontWindings, XBrushes.Black, 375, 575);
                }
                page_gfx[1].DrawString(chkParameterValue_failed_PTR.Content.ToString(), fontArial, XBrushes.Black, 385, 575);

                // The first character of the performed-by label is dropped here too, with the same
                // failure on an empty label.
                page_gfx[1].DrawString(lblParameterName_performedBy_PTR.Content.ToString().Substring(1), fontArial, XBrushes.Black, 50, 600);
                page_gfx[1].DrawString(txtParameterValue_performedBy_PTR.Text, fontArial, XBrushes.Black, 300, 600);
                // The signature label is again 50 points below performed-by. The note label stays
                // at y 700, which leaves a 50 point gap before it in this layout.
                page_gfx[1].DrawString(lblParameterSign_performedBy_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 650);
                page_gfx[1].DrawString(lblParameterName_note_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 700);
                // The note is rendered the same way as in the "0" branch, at the same position and
                // width, so only the rows above it differ between the two layouts.
                Document MigraDocNote = new Document();
                Section section_MigraDocNote = MigraDocNote.AddSection();
                Paragraph paragraph_MigraDocNote = section_MigraDocNote.AddParagraph();
                paragraph_MigraDocNote.Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Justify;
                paragraph_MigraDocNote.Format.Font.Name = "Arial";
                paragraph_MigraDocNote.Format.Font.Size = 11;
                paragraph_MigraDocNote.Format.Font.Color = MigraDocCore.DocumentObjectModel.Colors.Black;
                paragraph_MigraDocNote.AddText(txtParameterValue_note_PTR.Text);
                DocumentRenderer docRendererMigraDocNote = new DocumentRenderer(MigraDocNote);
                docRendererMigraDocNote.PrepareDocument();
                docRendererMigraDocNote.RenderObject(page_gfx[1], XUnit.FromPoint(300), XUnit.FromPoint(700), XUnit.FromPoint(260), paragraph_MigraDocNote);
            }
            // Footer number 2 is page_gfx index 1 plus one; the same pairing holds for 3, 4 and 5
            // below.
            setPageFooter(page_gfx[1], brushTitle, 2);

            setPageHeader(page_gfx[2]);
            // The third page holds the proof-test sequence chart with current values laid over it,
            // followed by the configured variables.
            page_gfx[2].DrawString("Proof Test Sequence", ArialTitle, brushTitle, 50, 100);
            // The chart is drawn at 450 by 254.6 points from (100, 125), so it covers y 125 to
            // about 379.6. The overlay coordinates below and the Variables heading at y 410 depend
            // on that box.
            page_gfx[2].DrawImage(TestSeqImage, 100, 125, 450, 254.6);
            // Content is joined to the brackets by string concatenation rather than ToString(), so
            // a null Content prints "()" instead of throwing.
            page_gfx[2].DrawString("(" + lblParameterValue_deviceTestDuration_PTR.Content + ")", fontArial_minor, brushTitle, 300, 160);

            // Overlay values use the 9 point font at fixed positions that line up with the chart
            // image. Changing either chart resource or its draw size means moving these
            // coordinates too.
            page_gfx[2].DrawString(lblParameterValue_high_alarm_level_proofTest.Content.ToString(), fontArial_minor, brushTitle, 90, 199);
            page_gfx[2].DrawString(lblParameterValue_customOnCurr_proofTest.Content.ToString(), fontArial_minor, brushTitle, 90, 221);
            page_gfx[2].DrawString(lblParameterValue_customOffCurr_proofTest.Content.ToString(), fontArial_minor, brushTitle, 95, 293);
            page_gfx[2].DrawString(lblParameterValue_low_alarm_level_proofTest.Content.ToString(), fontArial_minor, brushTitle, 95, 315);
            // Only layouts other than "0" print the saturation levels. Their y values 210 and 304
            // fall between high alarm (199) and custom on current (221), and between custom off
            // current (293) and low alarm (315).
            if (!primary_variable_code.Text.Equals("0"))
            {
                page_gfx[2].DrawString(lblParameterValue_high_saturation_level_proofTest.Content.ToString(), fontArial_minor, brushTitle, 90, 210);
                page_gfx[2].DrawString(lblParameterValue_low_saturation_level_proofTest.Content.ToString(), fontArial_minor, brushTitle, 95, 304);
            }

            page_gfx[2].DrawString(lblVariables_VAR_PTR.Content.ToString(), ArialTitle, brushTitle, 50, 410);
            // The "0" layout starts with current output operating mode and ends with current
            // output mode plus the range rows. The else layout drops both mode rows and, with
            // them, the custom current rows.
            if (primary_variable_code.Text.Equals("0"))
            {
                // Values on this page come from text boxes, unlike the status values on the second
                // page, which come from labels.
                page_gfx[2].DrawString(lblParameterName_currOutOpMode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 435);
                page_gfx[2].DrawString(txtParameterValue_currOutOpMode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 435);
                page_gfx[2].DrawString(lblParameterName_sensOpMode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 460);
                page_gfx[2].DrawString(txtParameterValue_sensOpMode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 460);
                page_gfx[2].DrawString(lblParameterName_mediaDensitySel_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 485);
                page_gfx[2].DrawString(txtParameterValue_mediaDensitySel_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 485);
                page_gfx[2].DrawString(lblParameterName_sensOutDelay_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 510);
                page_gfx[2].DrawString(txtParameterValue_sensOutDelay_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 510);
                page_gfx[2].DrawString(lblParameterName_sensFaultDelay_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 535);
                page_gfx[2].DrawString(txtParameterValue_sensFaultDelay_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 535);
                // Test duration is the only row on this page whose value is a label, the same one
                // shown in brackets on the chart, rather than a text box.
                page_gfx[2].DrawString(lblParameterName_deviceTestDuration_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 560);
                page_gfx[2].DrawString(lblParameterValue_deviceTestDuration_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 560);
                page_gfx[2].DrawString(lblParameterName_dryForkFreq_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 585);
                page_gfx[2].DrawString(txtParameterValue_dryForkFreq_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 585);
                page_gfx[2].DrawString(lblParameterName_currOutMode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 610);
                page_gfx[2].DrawString(txtParameterValue_currOutMode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 610);

                // Custom current output mode adds the off and on current rows, which pushes the
                // range rows from 635/660 down to 685/710. The test reads currOutMode, not the
                // txtParameterValue_currOutMode_VAR_PTR box printed above, and it is exact and
                // case-sensitive.
                if (currOutMode.Text.Equals("Custom"))
                {
                    page_gfx[2].DrawString(lblParameterName_customOffCurr_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 635);
                    page_gfx[2].DrawString(txtParameterValue_customOffCurr_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 635);
                    page_gfx[2].DrawString(lblParameterName_customOnCurr_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 660);
                    page_gfx[2].DrawString(txtParameterValue_customOnCurr_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 660);
                    page_gfx[2].DrawString(lblParameterName_upperRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 685);
                    page_gfx[2].DrawString(txtParameterValue_upperRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 685);
                    page_gfx[2].DrawString(lblParameterName_lowerRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 710);
                    page_gfx[2].DrawString(txtParameterValue_lowerRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 710);
                }
                else
                {
                    page_gfx[2].DrawString(lblParameterName_upperRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 635);
                    page_gfx[2].DrawString(txtParameterValue_upperRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 635);
                    page_gfx[2].DrawString(lblParameterName_lowerRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 660);
                    page_gfx[2].DrawString(txtParameterValue_lowerRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 660);
                }
            }
            else
            {
                // Rows here start with sensor operating mode at y 435, so each row sits 25 points
                // higher than its counterpart in the "0" layout.
                page_gfx[2].DrawString(lblParameterName_sensOpMode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 435);
                page_gfx[2].DrawString(txtParameterValue_sensOpMode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 435);
                page_gfx[2].DrawString(lblParameterName_mediaDensitySel_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 460);
                page_gfx[2].DrawString(txtParameterValue_mediaDensitySel_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 460);
                page_gfx[2].DrawString(lblParameterName_sensOutDelay_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 485);
                page_gfx[2].DrawString(txtParameterValue_sensOutDelay_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 485);
                page_gfx[2].DrawString(lblParameterName_sensFaultDelay_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 510);
                page_gfx[2].DrawString(txtParameterValue_sensFaultDelay_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 510);
                page_gfx[2].DrawString(lblParameterName_deviceTestDuration_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 535);
                page_gfx[2].DrawString(lblParameterValue_deviceTestDuration_PTR.Content.ToString(), fontArial, XBrushes.Black, 300, 535);
                page_gfx[2].DrawString(lblParameterName_dryForkFreq_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 560);
                page_gfx[2].DrawString(txtParameterValue_dryForkFreq_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 560);
                page_gfx[2].DrawString(lblParameterName_upperRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 585);
                page_gfx[2].DrawString(txtParameterValue_upperRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 585);
                page_gfx[2].DrawString(lblParameterName_lowerRange_value_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 610);
                page_gfx[2].DrawString(txtParameterValue_lowerRange_value_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 610);
            }
            setPageFooter(page_gfx[2], brushTitle, 3);

            // The fourth page holds alarm settings, then security, mapped variables and either
            // scaled-variable or alert settings. It is drawn for every model.
            setPageHeader(page_gfx[3]);
            page_gfx[3].DrawString(lblParameterName_alarm_type_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 100);
            // The alarm type row pairs the alarm-type label with the alarm_saturation_type_local
            // text box; every other row pairs a label and a box of matching names.
            page_gfx[3].DrawString(txtParameterValue_alarm_saturation_type_local_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 100);
            page_gfx[3].DrawString(lblParameterName_loop_alarm_code_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 125);
            page_gfx[3].DrawString(txtParameterValue_loop_alarm_code_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 125);
            page_gfx[3].DrawString(lblParameterName_high_alarm_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 150);
            page_gfx[3].DrawString(txtParameterValue_high_alarm_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 150);
            page_gfx[3].DrawString(lblParameterName_low_alarm_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 175);
            page_gfx[3].DrawString(txtParameterValue_low_alarm_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 175);
            // In the "0" layout the security group starts at y 200. The else layout first adds
            // high and low saturation rows, which moves every later group down 50 points.
            if (primary_variable_code.Text.Equals("0"))
            {
                // Group headings use the 13 point bold font and the title brush, which sets them
                // apart from the black 11 point rows.
                page_gfx[3].DrawString(lblParameterName_security_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 200);
                page_gfx[3].DrawString(lblParameterName_write_protect_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 225);
                page_gfx[3].DrawString(txtParameterValue_write_protect_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 225);
                page_gfx[3].DrawString(lblParameterName_externalButtonsAssignment_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 250);
                page_gfx[3].DrawString(txtParameterValue_externalButtonsAssignment_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 250);
                page_gfx[3].DrawString(lblParameterName_localKeysControl_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 275);
                page_gfx[3].DrawString(txtParameterValue_localKeysControl_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 275);
                page_gfx[3].DrawString(lblParameterName_loiPasswordProtection_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 300);
                page_gfx[3].DrawString(txtParameterValue_loiPasswordProtection_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 300);
                page_gfx[3].DrawString(lblParameterName_mapped_variables_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 325);
                page_gfx[3].DrawString(lblParameterName_pv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 350);
                page_gfx[3].DrawString(txtParameterAssign_pv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 350);
                page_gfx[3].DrawString(lblParameterName_sv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 375);
                page_gfx[3].DrawString(txtParameterAssign_sv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 375);
                page_gfx[3].DrawString(lblParameterName_tv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 400);
                page_gfx[3].DrawString(txtParameterAssign_tv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 400);
                page_gfx[3].DrawString(lblParameterName_qv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 425);
                page_gfx[3].DrawString(txtParameterAssign_qv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 425);

                // In the "0" layout the bottom block depends on the model. Non-SIS models print
                // scaled-variable settings here and their alerts on the fifth page. SIS models,
                // which have no fifth page, print the output sensor frequency alerts here instead.
                if (!modelTypeAndTemp.Text.Contains("SIS"))
                {
                    page_gfx[3].DrawString(lblParameterName_scaled_variable_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 450);
                    page_gfx[3].DrawString(lblParameterName_scaled_point_x_1_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 475);
                    page_gfx[3].DrawString(txtParameterValue_scaled_point_x_1_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 475);
                    page_gfx[3].DrawString(lblParameterName_scaled_point_x_2_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 500);
                    page_gfx[3].DrawString(txtParameterValue_scaled_point_x_2_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 500);
                    page_gfx[3].DrawString(lblParameterName_scaled_point_y_1_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 525);
                    page_gfx[3].DrawString(txtParameterValue_scaled_point_y_1_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 525);
                    page_gfx[3].DrawString(lblParameterName_scaled_point_y_2_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 550);
                    page_gfx[3].DrawString(txtParameterValue_scaled_point_y_2_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 550);
                    page_gfx[3].DrawString(lblParameterName_scaled_units_string_long_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 575);
                    page_gfx[3].DrawString(txtParameterValue_scaled_units_string_long_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 575);
                }
                else
                {
                    // SIS gets only the three output sensor frequency alert rows here; the
                    // scaled-variable alert rows are printed only on the fifth page.
                    page_gfx[3].DrawString(lblParameterName_alerts_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 450);
                    page_gfx[3].DrawString(lblParameterName_outputSensFreq_alert_hi_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 475);
                    page_gfx[3].DrawString(txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 475);
                    page_gfx[3].DrawString(lblParameterName_outputSensFreq_alert_low_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 500);
                    page_gfx[3].DrawString(txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 500);
                    page_gfx[3].DrawString(lblParameterName_outputSensFreq_alert_mode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 525);
                    page_gfx[3].DrawString(txtParameterValue_outputSensFreq_alert_mode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 525);
                }
            }
            else
            {
                // This layout always lists the scaled-variable settings on this page, for SIS and
                // non-SIS models alike, from y 500 to 625.
                page_gfx[3].DrawString(lblParameterName_high_saturation_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 200);
                page_gfx[3].DrawString(txtParameterValue_high_saturation_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 200);
                page_gfx[3].DrawString(lblParameterName_low_saturation_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 225);
                page_gfx[3].DrawString(txtParameterValue_low_saturation_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 225);
                page_gfx[3].DrawString(lblParameterName_security_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 250);
                page_gfx[3].DrawString(lblParameterName_write_protect_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 275);
                page_gfx[3].DrawString(txtParameterValue_write_protect_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 275);
                page_gfx[3].DrawString(lblParameterName_externalButtonsAssignment_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 300);
                page_gfx[3].DrawString(txtParameterValue_externalButtonsAssignment_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 300);
                page_gfx[3].DrawString(lblParameterName_localKeysControl_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 325);
                page_gfx[3].DrawString(txtParameterValue_localKeysControl_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 325);
                page_gfx[3].DrawString(lblParameterName_loiPasswordProtection_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 350);
                page_gfx[3].DrawString(txtParameterValue_loiPasswordProtection_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 350);
                page_gfx[3].DrawString(lblParameterName_mapped_variables_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 375);
                page_gfx[3].DrawString(lblParameterName_pv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 400);
                page_gfx[3].DrawString(txtParameterAssign_pv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 400);
                page_gfx[3].DrawString(lblParameterName_sv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 425);
                page_gfx[3].DrawString(txtParameterAssign_sv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 425);
                page_gfx[3].DrawString(lblParameterName_tv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 450);
                page_gfx[3].DrawString(txtParameterAssign_tv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 450);
                page_gfx[3].DrawString(lblParameterName_qv_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 475);
                page_gfx[3].DrawString(txtParameterAssign_qv_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 475);
                page_gfx[3].DrawString(lblParameterName_scaled_variable_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 500);
                page_gfx[3].DrawString(lblParameterName_scaled_point_x_1_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 525);
                page_gfx[3].DrawString(txtParameterValue_scaled_point_x_1_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 525);
                page_gfx[3].DrawString(lblParameterName_scaled_point_x_2_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 550);
                page_gfx[3].DrawString(txtParameterValue_scaled_point_x_2_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 550);
                page_gfx[3].DrawString(lblParameterName_scaled_point_y_1_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 575);
                page_gfx[3].DrawString(txtParameterValue_scaled_point_y_1_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 575);
                page_gfx[3].DrawString(lblParameterName_scaled_point_y_2_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 600);
                page_gfx[3].DrawString(txtParameterValue_scaled_point_y_2_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 600);
                page_gfx[3].DrawString(lblParameterName_scaled_units_string_long_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 625);
                page_gfx[3].DrawString(txtParameterValue_scaled_units_string_long_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 625);
            }
            
            setPageFooter(page_gfx[3], brushTitle, 4);

            // This must be the same test as the page count: page_gfx[4] exists only when the model
            // text lacks SIS, and with four elements index 4 would throw IndexOutOfRangeException.
            if (!modelTypeAndTemp.Text.Contains("SIS"))              
            {
                setPageHeader(page_gfx[4]);
                // The fifth page holds output sensor frequency alerts and scaled-variable alerts,
                // three rows each, starting at y 100 under the alerts heading with no page title.
                page_gfx[4].DrawString(lblParameterName_alerts_all_VAR_PTR.Content.ToString(), Arial_subTitle, brushTitle, 50, 100);
                page_gfx[4].DrawString(lblParameterName_outputSensFreq_alert_hi_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 125);
                page_gfx[4].DrawString(txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 125);
                page_gfx[4].DrawString(lblParameterName_outputSensFreq_alert_low_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 150);
                page_gfx[4].DrawString(txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 150);
                page_gfx[4].DrawString(lblParameterName_outputSensFreq_alert_mode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 175);
                page_gfx[4].DrawString(txtParameterValue_outputSensFreq_alert_mode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 175);
                page_gfx[4].DrawString(lblParameterName_scaledVariableValue_alert_hi_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 200);
                page_gfx[4].DrawString(txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 200);
                page_gfx[4].DrawString(lblParameterName_scaledVariableValue_alert_low_level_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 225);
                page_gfx[4].DrawString(txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 225);
                page_gfx[4].DrawString(lblParameterName_scaledVariableValue_alert_mode_VAR_PTR.Content.ToString(), fontArial, XBrushes.Black, 50, 250);
                page_gfx[4].DrawString(txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR.Text, fontArial, XBrushes.Black, 300, 250);
                // Footer number 5 is drawn only when this page exists.
                setPageFooter(page_gfx[4], brushTitle, 5);
            }
            //Save as a file.
            bool doSave = false;
            // The save dialog opens only after all drawing is done, so cancelling it discards a
            // fully built document.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Proof Test Report|*.pdf";
            // The suggested name comes from reportTimeStamp. DateTime.Parse reads it with the
            // current culture and throws FormatException if it cannot. The format gives a
            // four-digit year, then two-digit month, day, 24-hour hour, minute and second, all
            // separated by underscores.
            saveFileDialog.FileName = "ProofTestReport_" + DateTime.Parse(reportTimeStamp.Text).ToString("yyyy_MM_dd_HH_mm_ss") + ".pdf";
            // ShowDialog returns a nullable bool, and only an explicit true continues. Cancelling
            // or closing the dialog leaves the path field, isReportSaved and execStepNo unchanged.
            if (saveFileDialog.ShowDialog().Equals(true))
            {
                // The field is assigned before the existence check, so it holds the chosen path
                // even when the save is refused below.
                proof_test_report_filePath = saveFileDialog.FileName;
                // Even if the user confirms replacing a file in the dialog, an existing file at
                // this path makes the method refuse. The dialog is not shown again, so picking
                // another name means running the report again.
                if (!File.Exists(proof_test_report_filePath))
                {
                    doSave = true;
                }
                else
                {
                    // The message goes through the frame's UI service, with an empty caption and
                    // only an OK button.
                    this._frame.FrameUi.ShowMessageBox("File already exists!", string.Empty,
                        System.Windows.MessageBoxButton.OK);
                    doSave = false;
                }
                // isReportSaved and execStepNo are set only after Save returns, so a Save that
                // throws leaves both fields as they were.
                if (doSave)
                {
                    // Save the document...
                    document.Save(proof_test_report_filePath);

                    //Stop reapperaring the message box for the reoprt again.
                    isReportSaved = true;

                    // get next step
                    execStepNo = 200;
                }
            }
        }


    }
}
