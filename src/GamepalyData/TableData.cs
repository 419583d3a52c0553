/*
 * Defines static question and table content. TableData keeps its option labels in a
 * two-dimensional array, and TableAssetData stores the same options flattened to one dimension
 * together with the questions. The flat form is what the asset class writes out.
 */
using UnityEngine;


namespace GamepalyData
{
    [System.Serializable]
    public class QuestionData
    {
        [SerializeField]
        private string answer;

        [SerializeField]
        private string clue;

        public QuestionData() { }
        public string Answer { get { return answer; } set { answer = value; } }
        public string Clue { get { return clue; } set { clue = value; } }
    }


    [System.Serializable]
    public class TableData  //دیتای ثابت بازی
    {
        public int categoryId;
        public QuestionData[] questionData;
        public string[,] optionButton;
        public TableData()
        {

        }
    }

    [System.Serializable]
    public class TableAssetData  //دیتای ثابت بازی
    {
        public QuestionData[] questionData;
        public string[] optionButton;
        public TableAssetData(QuestionData[] question, string[,] option)
        {
            questionData = question;
            optionButton = ConvertOption(option);
        }

        /// <summary>
        /// Flattens row by row. In a 2×3 input, element [1,2] lands at index 1 * 3 + 2 = 5.
        /// </summary>
        private string[] ConvertOption(string[,] input)
        {
            int row = input.GetLength(0);
            int column = input.GetLength(1);
            string[] resu = new string[(row * column)];
            for (int j = 0; j < row; j++)
            {
                for (int i = 0; i < column; i++)
                {
                    resu[(j * column) + i] = input[j, i];
                }
            }
            return resu;
        }
    }
}
