public class DialogBuilder
{
    /// <summary>What the no-ads offer gives, as a plain text dialog.</summary>
    public void NewNoAdsNoticeDialog()
    {
        this.resourceLoader.LoadAndNewUI("NoAdsNoticeDialog", ui => ui.GetComponent<UITextContent>().Setup("ไม่มีโฆษณา", "ซื้อแพ็กเกจนี้แล้ว อ่านเรื่องได้โดยไม่มีโฆษณาคั่นตามจำนวนวันของแพ็กเกจ", "ตกลง"));
    }
}
