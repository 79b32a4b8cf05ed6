/*
 * User account with its books and a books_external list of strings, both created empty.
 */
using System.Collections.Generic;

namespace MiraTec.Model.VO
{
    public class UserVO
    {
        public string username;
        public string password;
        public string firstname;
        public string lastname;
        public string email;
        public string access_token;
        public List<BookVO> books;
        public List<string> books_external;

        public UserVO()
        {
            this.books = new List<BookVO>();
            this.books_external = new List<string>();
        }

        /// <summary>
        /// Linear search that returns the first book whose id equals bookId by ordinal string
        /// comparison, or null if none matches.
        /// </summary>
        public BookVO getBook(string bookId)
        {
            foreach (BookVO book in books)
            {
                if (book.id == bookId)
                {
                    return book;
                }
            }
            return null;
        }
    }
}
