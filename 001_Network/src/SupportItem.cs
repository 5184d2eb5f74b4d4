// The game's support-page entry: a question (localisation keys) and how it is asked.
public class SupportItem
{
    public string NameKey { get; set; }

    public string DescriptionKey { get; set; }

    public SupportQuestionType QuestionType { get; set; }
}
